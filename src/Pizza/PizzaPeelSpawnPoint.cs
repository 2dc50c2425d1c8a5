/*
 * A spawn point for an empty pizza peel. Hover and click react only to an empty peel in hand, or
 * to a click with an empty hand while spawn is set. Anything registered here stays kinematic until
 * it is unregistered.
 */
using UnityEngine;

namespace Pizza
{
    public class PizzaPeelSpawnPoint : SpawnPoint
	{
		public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
		{
			if (Player.Me.ActiveMovable is PizzaPeel peel && CheckDestination(Player.Me.ActiveMovable, this) && peel.AttachedPizza == null)
			{
				base.OnHover(over, beforeClick, lookForRange);
			}
			else
			{
				// In every other case the hover is forced off with the range check disabled.
				base.OnHover(false, beforeClick, false);
			}
		}

		public override void OnLeftClick()
		{
			switch (Player.Me.ActiveMovable)
			{
				// A loaded peel or any other held object falls through, and the click is ignored.
				case PizzaPeel peel when peel.AttachedPizza == null:
				case null when spawn != null:
					base.OnLeftClick();
					break;
			}
		}

		public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
		{
			base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
			// Kinematic is set after base registration and cleared before base unregistration, so
			// the object stays fixed for the whole time it is registered.
			if(toRegister.PhysicsController.MoveRigidbody != null)
            {
				toRegister.PhysicsController.MoveRigidbody.isKinematic = true;
            }
		}

		/// <inheritdoc />
		public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false)
        {
            if (what.PhysicsController.MoveRigidbody != null)
            {
                what.PhysicsController.MoveRigidbody.isKinematic = false;
            }

			return base.UnregisterMovable(what, stayInHand);
        }
    }
}
