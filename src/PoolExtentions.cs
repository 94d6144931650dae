/*
 * Extension methods that let a GameObject spawn or despawn itself through PoolsManager, passing
 * null as the fourth Spawn argument.
 */
using UnityEngine;
using QuickPool;

public static class PoolExtentions
{
 	public static GameObject Spawn(this GameObject prefabToSpawn, Vector3 pos, Quaternion rot)
	{
		return PoolsManager.Spawn(prefabToSpawn, pos, rot, null);
	}

	public static T Spawn<T>(this GameObject prefabToSpawn, Vector3 pos, Quaternion rot) where T : UnityEngine.Component
	{
		// GetComponent returns null when the spawned object has no T.
		return PoolsManager.Spawn(prefabToSpawn, pos, rot, null).GetComponent<T>();
	}

	public static void Despawn(this GameObject objToDespawn)
	{
		PoolsManager.Despawn(objToDespawn);
	}
}
