/*
 * Sushi bemar that adds a gram capacity and a flag allowing wasteful fills; the sushi contains and
 * visual components both read these. It also changes input, hover, hint and save behavior. Left
 * clicks are dropped while CanBeClicked is false. Hints are suppressed while the locked stand is a
 * NigiriCreationStand. Saves carry the clickable flag through the nested Save class.
 */
using CS.GUI;
using Pizza;
using Pizza.Decoration;
using Pizza.Saves;
using UnityEngine;

namespace Sushi
{
    public class SushiBemarBase : BemarBase
    {
        [Header("SushiBemarBase")]
        [SerializeField] private float capacityGrams;
        [SerializeField, Tooltip("Set this to true if you want to allow to fill the bemar even if it wastes some of the product")] private bool allowWasteResourcesToFill;
        
        public float CapacityGrams => capacityGrams;
        public bool AllowWasteResourcesToFill => allowWasteResourcesToFill;

        protected override void sendInfoToHoverWindow()
        {
            GUIKitchen.Me.hoverWindow.Show(this);
        }

        public override PizzaDecorationInputSystemType GetInputType()
        {
            // Decoration input for this bemar uses the small slice input type.
            return PizzaDecorationInputSystemType.SmallSizeSlice;
        }

        public override void OnLeftClick()
        {
            if (!CanBeClicked)
            {
                return;
            }
            base.OnLeftClick();
        }

        public override MovableSave SaveMovable()
        {
            return new Save().Set(this);
        }

        public override void OnThrow()
        {
            // Hover is refreshed before the base throw handling runs.
            Game.KitchenServices.KitchenInput.RefreshHover();
            
            base.OnThrow();
        }

        protected override void TryDisplayHint()
        {
            // While a nigiri creation stand is locked, no hint is shown for this bemar.
            if (Stand.LockedStand is NigiriCreationStand)
            {
                return;
            }
            base.TryDisplayHint();
        }

        [System.Serializable]
        private class Save: BemarSave
        {
            public bool canBeClicked;
            /// <summary>
            /// The clickable flag is recorded only when the movable is a DummyMovable; any other
            /// type logs an error but is still passed on to the base save.
            /// </summary>
            public override MovableSave Set(IMovable movable)
            {
                if(movable is DummyMovable bemarBase)
                {
                    canBeClicked = bemarBase.CanBeClicked;
                }
                else
                {
                    Debug.LogError("Tried to set SushiBemarBase save with wrong type!");
                }
                return base.Set(movable);
            }
            
            public override IMovable AfterLoadMovable()
            {
                // The base loader rebuilds the movable first. The saved clickable flag is then
                // applied only to a DummyMovable, and any other type logs an error and is returned
                // unchanged.
                var movable = base.AfterLoadMovable();
                if(movable is DummyMovable bemarBase)
                {
                    bemarBase.CanBeClicked = canBeClicked;
                    return movable;
                }
                else
                {
                    Debug.LogError("Tried to load SushiBemarBase save with wrong type!");
                    return movable;
                }
            }
        }
    }
}
