/*
 * Handles a left click on a table spot: holding a peel with a pizza, the click goes through the
 * context strategy controller only when the collision prediction callback reports false, and any
 * other click goes to the base table behaviour.
 */
using UnityEngine;

namespace Pizza {
	
	public class PizzaTableSpawnPoint : TableSpawnPoint {
		public override void OnLeftClick() {
			if (Player.Me.ActiveMovable is PizzaPeel peel && peel.AttachedPizza) {
				LanleTix.Singleton<ActionsManager>.Me.PredictCollision(peel.AttachedPizza, this, delegate(bool value) {
					if (!value) {
						ContextObjectData activeMovableContextsObjectData = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
						ContextObjectData componentOnWorkStand = gameObject.GetComponent<ContextObjectData>();
						LanleTix.Singleton<ContextStrategyController>.Me.Execute(activeMovableContextsObjectData, componentOnWorkStand);
					}
				});
			}
			else {
				base.OnLeftClick();
			}
		}
	}
}
