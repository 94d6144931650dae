using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuickPool
{
	/// <summary>
	/// Copies of one prefab kept under a <prefab>_Root object. Despawned copies are inactive and
	/// reused before new ones are made.
	/// </summary>
	[Serializable]
	public class Pool
	{
		public GameObject prefab;
		public int size;
		public bool allowGrowth = true;

		private Transform root;
		private readonly List<GameObject> spawned = new List<GameObject>();
		private readonly List<GameObject> despawned = new List<GameObject>();

		/// <summary>
		/// Makes the root and fills the pool up to size inactive copies.
		/// </summary>
		public void Initialize()
		{
			if (root == null)
			{
				// A scene change or reset destroyed the old copies with their root.
				root = Utils.CreateRoot(prefab.name).transform;
				spawned.Clear();
				despawned.Clear();
			}

			while (spawned.Count + despawned.Count < size)
			{
				GameObject go = Create();
				go.SetActive(false);
				despawned.Add(go);
			}
		}

		public bool Contains(GameObject go)
		{
			return spawned.Contains(go) || despawned.Contains(go);
		}

		/// <summary>
		/// Reuses a despawned copy, or makes a new one while the pool is below size or may grow.
		/// A full pool that may not grow takes back its oldest spawned copy.
		/// </summary>
		public GameObject Spawn(Vector3 position, Quaternion rotation)
		{
			Initialize();
			spawned.RemoveAll(x => x == null);
			despawned.RemoveAll(x => x == null);

			GameObject go;
			if (despawned.Count > 0)
			{
				go = despawned[despawned.Count - 1];
				despawned.RemoveAt(despawned.Count - 1);
			}
			else if (allowGrowth || spawned.Count < size)
			{
				go = Create();
			}
			else
			{
				go = spawned[0];
				Despawn(go);
				despawned.Remove(go);
			}

			spawned.Add(go);
			go.transform.SetParent(root);
			go.transform.position = position;
			go.transform.rotation = rotation;
			go.SetActive(true);
			Notify(go, true);
			return go;
		}

		/// <summary>
		/// Returns a spawned copy: OnDespawn first, then it goes inactive back under the root.
		/// </summary>
		public void Despawn(GameObject go)
		{
			if (!spawned.Remove(go))
				return;

			Notify(go, false);
			go.SetActive(false);
			go.transform.SetParent(root);
			despawned.Add(go);
		}

		private GameObject Create()
		{
			GameObject go = UnityEngine.Object.Instantiate(prefab);
			go.name = prefab.name;
			go.transform.SetParent(root);
			return go;
		}

		/// <summary>
		/// Spawn sends OnSpawn as a message to the whole object, so that IPoolObject components and
		/// plain ones such as DespawnIn both get it; despawn calls IPoolObject.OnDespawn.
		/// </summary>
		private static void Notify(GameObject go, bool spawn)
		{
			if (spawn)
			{
				go.BroadcastMessage("OnSpawn", null, SendMessageOptions.DontRequireReceiver);
				return;
			}

			foreach (IPoolObject po in go.GetComponentsInChildren<IPoolObject>(true))
				po.OnDespawn();
		}
	}
}
