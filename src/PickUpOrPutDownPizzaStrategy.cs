/*
 * Moves a pizza between a pizza peel and a table spawn point or plate, as a context strategy.
 * ExecuteContext takes the peel from the source and finds the target pizza from the destination.
 * It then picks that pizza up onto an empty peel, puts the peel's pizza down where there is none,
 * or otherwise closes the context at once. The peel's colliders are off during the move and come
 * back on in the first callback; the second callback finishes with Initialize(true) and closes the
 * current context.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PickUpOrPutDownPizzaStrategy : BaseContextStrategy
{
	public delegate void PizzaPutDelegate(Pizza.PizzaBase pizzaBase, global::PizzaPlate pizzaPlate);

	/// <summary>
	/// Raised only after a put-down whose destination has a PizzaPlate component, passing the
	/// placed pizza and that plate.
	/// </summary>
	public static event PizzaPutDelegate PizzaOnPlatePut;

	protected Pizza.PizzaBase PizzaNotOnPeel { get; set; }

	protected Pizza.PizzaPeel PizzaPeel { get; set; }

	protected Pizza.IPizzaSpawnPoint PizzaTableSpawnPoint { get; set; }

	protected global::PizzaPlate PizzaPlate { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);
		PizzaPeel = srcData.GetComponent<Pizza.PizzaPeel>();
		Collider[] peelColliders = PizzaPeel.PeelColliders;
		for (int i = 0; i < peelColliders.Length; i++)
		{
			peelColliders[i].enabled = false;
		}
		// The destination is either a spawn point, whose current pizza is the target, or a pizza,
		// whose parent spawn point becomes the spot it leaves.
		PizzaTableSpawnPoint = destData.GetComponent<Pizza.IPizzaSpawnPoint>();
		if (PizzaTableSpawnPoint == null)
		{
			PizzaNotOnPeel = destData.GetComponent<Pizza.PizzaBase>();
			PizzaTableSpawnPoint = PizzaNotOnPeel?.ParentPizzaTableSpawnPoint;
		}
		else
		{
			PizzaNotOnPeel = PizzaTableSpawnPoint.CurrentPizza;
		}
		PizzaPlate = destData.GetComponent<global::PizzaPlate>();
		List<IMovable> movablesRecursive = PizzaPlate?.MovablesRecursive;
		// If a plate's first movable is a PizzaBase, it replaces any pizza found above as the one
		// to pick up.
		if (movablesRecursive != null && movablesRecursive.Count >= 1 && movablesRecursive[0] is Pizza.PizzaBase pizzaBase)
		{
			PizzaNotOnPeel = pizzaBase;
		}
		if (PizzaPeel.AttachedPizza == null && PizzaNotOnPeel != null)
		{
			PizzaPeel.PickUpPizza(PizzaNotOnPeel, delegate
			{
				Collider[] peelColliders2 = PizzaPeel.PeelColliders;
				for (int j = 0; j < peelColliders2.Length; j++)
				{
					peelColliders2[j].enabled = true;
				}
				// Before the pizza is attached to the peel, it is removed from its owner spawn
				// point and from its table spot, and its colliders are turned off.
				PizzaNotOnPeel?.OwnerSpawnPoint?.UnregisterMovable(PizzaNotOnPeel);
				if (PizzaTableSpawnPoint != null)
				{
					PizzaTableSpawnPoint.CurrentPizza = null;
				}
				PizzaNotOnPeel.ParentPizzaTableSpawnPoint = null;
				PizzaNotOnPeel.ToggleColliders(false);
				PizzaPeel.AttachPizzaToPeel(PizzaNotOnPeel);
				PizzaNotOnPeel.SetPizzaInvisibleForContainer();
			}, delegate
			{
				PizzaNotOnPeel.PhysicsController.Detach();
				PizzaPeel.AttachPizzaToPeel(PizzaNotOnPeel);
				Initialize(true);
				ContextStrategyController.Me.CloseCurrentContext();
			});
		}
		else if (PizzaPeel.AttachedPizza != null && PizzaNotOnPeel == null)
		{
			PizzaNotOnPeel = PizzaPeel.AttachedPizza;
			PizzaPeel.PutDownPizza(PizzaNotOnPeel, delegate
			{
				PizzaPeel.UnattachPizzaFromPeel();
				PizzaNotOnPeel.ToggleColliders(true);
				Collider[] peelColliders2 = PizzaPeel.PeelColliders;
				for (int j = 0; j < peelColliders2.Length; j++)
				{
					peelColliders2[j].enabled = true;
				}
			}, delegate
			{
				((SpawnPoint)PizzaTableSpawnPoint)?.RegisterMovable(PizzaNotOnPeel);
				// On put-down the pizza is registered with the destination spawn point and linked
				// back to it, reversing what pick-up clears.
				PizzaNotOnPeel.ParentPizzaTableSpawnPoint = PizzaTableSpawnPoint;
				Initialize(true);
				ContextStrategyController.Me.CloseCurrentContext();
				if (this.PizzaPlate != null)
				{
					PizzaOnPlatePut?.Invoke(PizzaNotOnPeel, this.PizzaPlate);
				}
			});
		}
		else
		{
			Initialize(true);
			ContextStrategyController.Me.CloseCurrentContext();
		}
		return this;
	}

	protected override void OnComplete()
	{
		// Any exception in these steps is swallowed, and the steps after the one that threw are
		// skipped.
		try
		{
			base.OnComplete();
			PizzaPeel.IsMoving = false;
			PizzaPeel?.StopAllCoroutines();
			StopAllCoroutines();
		}
		catch
		{
		}
	}
}
