/*
 * Creates "<name>_Root" under a shared top-level "Instances" object, creating that parent if it is
 * not found; "Bullet" gives "Bullet_Root".
 */
using UnityEngine;

namespace QuickPool
{
	public static class Utils
	{
		public static GameObject CreateRoot(string name)
		{
			var instancesRoot = GameObject.Find("Instances");
			if(instancesRoot == null){
				instancesRoot = new GameObject("Instances");
			}
			var root = new GameObject(name+ "_Root");
			root.transform.SetParent(instancesRoot.transform);
			return root;
		}
	}
}
