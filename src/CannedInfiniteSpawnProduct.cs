/*
 * Sets up a canned infinite-spawn product: Start records the starting quantity and how many spawn
 * objects it fills (5 / 2 truncates to 2), shows an empty fill at zero, and ends adding when a
 * throw collision arrives while still.
 */
using UnityEngine;

public class CannedInfiniteSpawnProduct : InfiniteSpawnProduct
{
	protected override void Start()
	{
		StartCoroutine(InitializeCoroutine());
		initialProductQuantity = stats.quantity;
		initialSpawnObjectsQuantity = (int)(initialProductQuantity / spawnQuantity);
		if (Mathf.Approximately(stats.quantity, 0f))
		{
			UpdateFillGameObject(0f);
		}
	}

	public override void OnThrowCollision(Collision collision)
	{
		if (!IsMoving)
		{
			EndAdd();
		}
	}
}
