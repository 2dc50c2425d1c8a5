/*
 * Lets a spawn point accept only bemars, and only empty ones when AllowOnlyEmptyBemar is set, on
 * top of the base move check. A bemar registered here has every context except picking blocked,
 * and unregistering lifts that block before the base removal runs.
 */
using UnityEngine;

namespace Pizza {
	
	public class PizzaMachineBemarSpawnPoint : SpawnPoint {
		[SerializeField]
		private bool AllowOnlyEmptyBemar;

		public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound=true, bool fromSave=false) {
			base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
			if (toRegister is BemarBase bemarBase) bemarBase.BlockContextsExceptPick=true;
		}

		public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false) {
			if (what is BemarBase bemarBase) bemarBase.BlockContextsExceptPick=false;
			return base.UnregisterMovable(what, stayInHand);
		}

		private bool CheckEmptyBemarCondition(BemarBase bemar) {
			return !AllowOnlyEmptyBemar || bemar.IsEmpty;
		}

		protected override bool CheckMove(IMovable movable) {
			return movable is BemarBase bemarBase && CheckEmptyBemarCondition(bemarBase) && base.CheckMove(movable);
		}
	}
}
