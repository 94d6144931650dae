using System.Collections.Generic;
using UnityEngine;

namespace QuickPool
{
	/// <summary>
	/// One pool per prefab. Spawning a prefab that has no pool yet makes a growing one.
	/// </summary>
	public class PoolsManager : MonoBehaviour
	{
		private static readonly List<Pool> pools = new List<Pool>();

		public static Pool RegisterPool(Pool pool)
		{
			pools.RemoveAll(p => p.prefab == pool.prefab);
			pools.Add(pool);
			return pool;
		}

		public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
		{
			// Pools whose prefab was destroyed (a reset) are forgotten.
			pools.RemoveAll(p => p.prefab == null);
			Pool pool = pools.Find(p => p.prefab == prefab);
			if (pool == null)
				pool = RegisterPool(new Pool { prefab = prefab, size = 0, allowGrowth = true });

			GameObject go = pool.Spawn(position, rotation);
			if (parent != null)
				go.transform.SetParent(parent, true);
			return go;
		}

		/// <summary>
		/// Objects that came from no pool are destroyed.
		/// </summary>
		public static void Despawn(GameObject go)
		{
			if (go == null)
				return;

			Pool pool = pools.Find(p => p.Contains(go));
			if (pool != null)
				pool.Despawn(go);
			else
				Destroy(go);
		}
	}
}
