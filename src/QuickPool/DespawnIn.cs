/*
 * Despawns its GameObject through the pool time seconds after each OnSpawn call.
 */
using UnityEngine;
using System.Collections;

namespace QuickPool
{
	public class DespawnIn : MonoBehaviour
	{
		public float time;

		public void OnSpawn()
		{
			// The coroutine is started by its name, so renaming Destroy would stop this from
			// working.
			StartCoroutine("Destroy");
		}

		private IEnumerator Destroy()
		{
			yield return new WaitForSeconds(time);
			
			gameObject.Despawn();
		}
	}
}
