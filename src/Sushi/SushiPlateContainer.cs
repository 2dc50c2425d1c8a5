/*
 * A sushi plate container that refuses clicks in some states and lets the player enter plate
 * decoration with a special button. Clicks are refused while the plate sits at a checkout with
 * something in hand, and while it is turned down with a product in hand. The containerInCheckout
 * flag is cleared on pick. The flag and CanBeClicked are stored by the nested save and reapplied
 * only once every save object has loaded, through HandleAfterLoadAll.
 */
using System;
using Pizza.Decoration;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class SushiPlateContainer : Container
    {
        [SerializeField] private ContextObjects decoratePlateContext;
    	
        public override void Update()
        {
            base.Update();
            
            var activeMovable = Player.Me.ActiveMovable;
            // A held movable counts as decorable only if it implements IDecorationItem and lists
            // SushiProduct among its possible destinations.
            var isDecorableProduct = activeMovable is IDecorationItem && activeMovable.PossibleDestinations.Contains(MovableDestination.SushiProduct);
            
            if ((IsHovered && CanBeLeftClicked()) && isDecorableProduct)
            {
                if (Game.Input.SpecialAction.GetButtonDown(true, "SUSHI_ENTER_DECORATION"))
                {
                    EnterDecorationContext();
                }
            }
        }

        public override bool CanBeLeftClicked()
        {
            var activeMovable = Player.Me.ActiveMovable;
            // Clicking needs CanBeClicked. It is then refused at a checkout whenever anything is
            // held, and whenever a product part is held while the plate is turned down; an empty
            // hand at a checkout can still click.
            return (CanBeClicked && !(activeMovable is SushiProductPart part && containerInCheckout) && !(activeMovable.IsNotNull() && containerInCheckout) && !(activeMovable is ProductPart posArr && IsTurnedDown()));
        }

        protected override bool CanBeHovered()
        {
            // Hover is refused only while a product part is held over a turned-down plate.
            return !(Player.Me.ActiveMovable is ProductPart posArrPart && IsTurnedDown());
        }
    	
        public override SpawnPoint OnPick(SpawnPoint where)
        {
            // Picking the plate up always takes it out of the checkout state before the base pick
            // runs.
            containerInCheckout = false;
            return base.OnPick(where);
        }
    	
        [Serializable]
        private class Save: ContainerSave, ILoadActionsHandler
        {
            public bool isContainerInCheckout;
            public bool canBeClicked;
            
            private Container savedContainer;
            
            public override MovableSave Set(IMovable movable)
            {
                var container = (Container) movable;
                isContainerInCheckout = container.containerInCheckout;
                canBeClicked = container.CanBeClicked;
                return base.Set(movable);
            }

            public override IMovable AfterLoadMovable()
            {
                // The container is kept so HandleAfterLoadAll can apply the saved flags to it
                // later.
                savedContainer = (Container) base.AfterLoadMovable();
                return savedContainer;
            }

            public void HandleAfterLoadAll()
            {
                // A plate with no owner spawn point after loading is reset to not in checkout and
                // clickable, ignoring the saved values.
                if (savedContainer.OwnerSpawnPoint == null)
                {
                    savedContainer.containerInCheckout = false;
                    savedContainer.CanBeClicked = true;
                    return;
                }

                savedContainer.containerInCheckout = isContainerInCheckout;
                savedContainer.CanBeClicked = canBeClicked;
            }
        }
    	
        protected override MovableSave GetSavePack()
        {
            return new Save().Set(this);
        }


        private void EnterDecorationContext()
        {
            // Both ContextObjectData components are fetched by GetComponent and passed to the
            // strategy with the plate's decoration context.
            var activeMovable = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
            var targetObject = gameObject.GetComponent<ContextObjectData>();
            
            ContextStrategyController.Me.Execute(activeMovable, targetObject, decoratePlateContext);
        }
    }
}
