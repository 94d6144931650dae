/*
 * Registers and initialises its pool on Start, then spawns from it endlessly at random points
 * within 25 units of the world origin.
 */
using UnityEngine;
using System.Collections;
using QuickPool;

public class PoolSpawner : MonoBehaviour
{
	public Pool pool = new Pool()
	{
		size = 100,
		allowGrowth = true
	};

	public float delay = 0.1f;

	void Start()
	{
		PoolsManager.RegisterPool( pool );
		pool.Initialize();

		StartCoroutine(Spawn());
	}
	
	private IEnumerator Spawn()
	{
		while(true)
		{
			pool.Spawn(Random.insideUnitSphere * 25, Quaternion.identity);

			// With the default 0.1 s delay, that is about ten spawns per second.
			yield return new WaitForSeconds(delay);
		}
	}
}
