using UnityEngine;

namespace Assets.Scripts.Spawnpoints
{
	/// <summary>
	/// Placement target made for a single item: once the item is taken off it, the point
	/// destroys itself.
	/// </summary>
	public class TemporarySpawnpointDestroyedOnUnregisterMovable : SpawnPoint
	{
		public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false)
		{
			IMovable result = base.UnregisterMovable(what, stayInHand);
			if (what != null)
			{
				Destroy(gameObject);
			}
			return result;
		}

		private void OnDestroy()
		{
			Game.KitchenServices.Tools?.UnRegisterNonZeroTool(this);
		}
	}
}
