/*
 * Runs a named context action by pouring a configured amount from the linked product and
 * triggering its animation. Once AddingStart clears, it removes the particles and signals
 * completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InfiniteProductActionExecutable : MonoBehaviour, IContextActionExecutable
{
	[Serializable]
	private class ActionSpawnQuantityData
	{
		[SerializeField]
		private string actionName;

		[SerializeField]
		private int spawnQuantity;

		public string ActionName => actionName;

		public int SpawnQuantity => spawnQuantity;
	}

	[SerializeField]
	private InfiniteProduct infiniteProduct;

	[SerializeField]
	private ProductActionExecutableAnimator productAnimator;

	[SerializeField]
	private List<ActionSpawnQuantityData> actionSpawnQuantityCollection;

	public bool CanExecuteAction => !infiniteProduct.AddingStart;

	public void InvokeContextAction(string actionName, Action completed)
	{
		int spawnQuantityForAction = GetSpawnQuantityForAction(actionName);
		infiniteProduct.StartAddAmount(spawnQuantityForAction, spawnQuantityForAction);
		productAnimator.TriggerAnimation();
		Game.Coroutines.StartWaitForPredicate(() => CanExecuteAction, delegate
		{
			infiniteProduct.RemoveParticles();
			completed?.Invoke();
		});
	}

	private int GetSpawnQuantityForAction(string actionName)
	{
		// Unlisted action names get a spawn quantity of 1, and with duplicate names the first
		// entry wins.
		return actionSpawnQuantityCollection.Find((ActionSpawnQuantityData element) => element.ActionName == actionName)?.SpawnQuantity ?? 1;
	}
}
