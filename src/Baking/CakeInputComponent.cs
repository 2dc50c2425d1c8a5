using UnityEngine;

namespace Baking
{
    /// <summary>
    /// Routes clicks and hovers on a cake: a held cake is stacked onto it, an empty hand takes the
    /// top cake off a stack or picks the cake up, a held container takes the cake in, and any other
    /// held object with context data runs its context on the cake.
    /// </summary>
    public class CakeInputComponent : CakeComponent
    {
        private Cake HeldCake => Player.Me.ActiveMovable as Cake;

        /// <summary>Returns true when the click was handled here.</summary>
        public bool OnLeftClick()
        {
            if (OwnerCake == null || !OwnerCake.InteractionEnabled)
            {
                return false;
            }

            CakeStackingComponent stacking = OwnerCake.StackingComponent;
            Cake heldCake = HeldCake;

            if (heldCake != null)
            {
                if (heldCake != OwnerCake && stacking != null && stacking.CanStackCake(heldCake))
                {
                    stacking.StackCake(heldCake);
                    return true;
                }

                return false;
            }

            ContextObjectData heldData = Player.Me.ActiveMovable?.gameObject.GetComponent<ContextObjectData>();

            if (heldData != null && Player.Me.ActiveContainer == null)
            {
                ContextStrategyController.Me.Execute(heldData, OwnerCake.GetComponent<ContextObjectData>());
                return true;
            }

            if (Player.Me.ActiveMovable == null && stacking != null && stacking.StackBottomCake.StackingComponent.CanPopCake())
            {
                stacking.StackBottomCake.StackingComponent.PopCake();
                return true;
            }

            if (OwnerCake.cantPickup || OwnerCake.IsAttachedToMovableInHand)
            {
                return false;
            }

            if (Player.Me.ActiveMovable == null)
            {
                return ActionsManager.Me.Pick(OwnerCake, null, null, true, true);
            }

            if (Player.Me.ActiveContainer != null)
            {
                return ActionsManager.Me.Pick(OwnerCake, null, null, true, false);
            }

            return false;
        }

        /// <summary>
        /// Returns true when the hover was handled here: a held cake that cannot go onto this stack
        /// leaves the cake unhighlighted.
        /// </summary>
        public bool OnHover(bool over, bool beforeClick, bool lookForRange)
        {
            Cake heldCake = HeldCake;

            if (over && heldCake != null && heldCake != OwnerCake && OwnerCake.StackingComponent != null && !OwnerCake.StackingComponent.CanStackCake(heldCake))
            {
                OwnerCake.HideOutline();
                return true;
            }

            return false;
        }
    }
}
