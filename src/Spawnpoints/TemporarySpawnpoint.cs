/*
 * One-off spawn point that passes its registration to its parent, removes itself and then destroys
 * itself, or destroys itself once its lifetime runs out.
 */
using System.Collections;
using UnityEngine;

namespace Spawnpoints
{
	public class TemporarySpawnpoint : SpawnPoint
	{
		public float Lifetime = 10f;
		
		private Coroutine destroyCoroutine;
		
		public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
		{
			if (parentSpawnPoint != null)
			{
				parentSpawnPoint.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
				// Removes itself from the parent's list before being destroyed.
				if (parentSpawnPoint.spawnPoints.Contains(this))
				{
					parentSpawnPoint.spawnPoints.Remove(this);
				}
			}
			InvokeOnMovableRegistered(toRegister);
			Destroy(gameObject);
		}

		public void InitLifetime(float lifetime = -1)
		{
			// -1 keeps the current Lifetime; ??= starts the timer only once.
			if (lifetime != -1) Lifetime = lifetime;
			
			destroyCoroutine ??= StartCoroutine(DestroyAfterTime());
		}
    
		public IEnumerator DestroyAfterTime()
		{
			yield return new WaitForSeconds(Lifetime);

			Destroy(gameObject);
		}

		private void OnDestroy()
		{
			// The tool registry may be absent; the timer is stopped on destruction.
			Game.KitchenServices.Tools?.UnRegisterNonZeroTool(this);

			if (destroyCoroutine != null)
				StopCoroutine(destroyCoroutine);
		}
	}
}
