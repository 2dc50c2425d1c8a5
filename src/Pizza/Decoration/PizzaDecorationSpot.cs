/*
 * Decoration spot where a pizza or dough is placed. It tracks the placed dough and pizza through
 * the base class's register and unregister events and raises ContentAssigned when either one
 * arrives. Clicking onto an empty spot with a peel that carries a pizza runs a collision
 * prediction; if the prediction reports false, both objects go to the context strategy controller.
 * TriggerInteraction relays decoration requests to listeners. CanInteract allows interaction only
 * when nothing is moving and the held item is either empty or an input provider.
 */
using System;
using UnityEngine;
using LanleTix;

namespace Pizza.Decoration
{
    public class PizzaDecorationSpot : SpawnPoint, IPizzaSpawnPoint
    {
        [SerializeField] private Transform cameraPosition;

        public event Action<PizzaDecorationSpot> ContentAssigned;

        public event Action<PizzaDecorationSpot, PizzaDecorationEntrySystemType> OnTriggerDecoration;

        public PizzaBase CurrentPizza { get; set; }
        public PizzaDough CurrentPizzaDough { get; private set; }

        public Transform WhereToMoveCamera => cameraPosition;

        public override void Start()
        {
            base.Start();
            // Subscribed after base.Start, so the tracking handlers run only after base setup.
            MovableRegistered += HandleMovableRegisterd;
            MovableUnregistered += HandleMovableUnRegisterd;
        }

        public override void OnLeftClick()
        {
            // Only a peel that carries a pizza, used on a spot with no pizza, takes this path.
            // Every other click uses the base behaviour.
            if (Player.Me.ActiveMovable is PizzaPeel pizzaPeel && pizzaPeel.AttachedPizza && !CurrentPizza)
            {
                ActionsManager.Me.PredictCollision(pizzaPeel, this, (bool value) =>
                {
                    if (value == false)
                    {
                        var thisObjectDescriptor = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
                        // Falls back to the spot's own descriptor when there is no pizza to
                        // describe.
                        var otherObjectDescriptor = CurrentPizza?.GetComponent<ContextObjectData>() ?? gameObject.GetComponent<ContextObjectData>();
                        ContextStrategyController.Me.Execute(thisObjectDescriptor, otherObjectDescriptor);
                    }
                });
                return;
            }

            base.OnLeftClick();
        }

        public void HandleDecorationFlowEnter()
        {
        }

        public void HandleDecorationFlowExit()
        {
            CurrentPizza?.PizzaIngredientsComponent?.StopAllMovingProducts();
        }

        private void HandleMovableRegisterd(IMovable movable)
        {
            // Pizza assignment is tried only when the movable is not dough, and ContentAssigned
            // fires for either.
            if (TryAssignDough(movable) || TryAssignPizza(movable))
            {
                ContentAssigned?.Invoke(this);
            }
        }

        private void HandleMovableUnRegisterd(IMovable movable)
        {
            // A field is cleared only when the leaving object is the one recorded, so other
            // movables never reset it.
            if (!TryRemoveDough(movable))
            {
                TryRemovePizza(movable);
            }
        }

        private bool TryAssignDough(IMovable movable)
        {
            if (movable is PizzaDough dough)
            {
                CurrentPizzaDough = dough;
                return true;
            }

            return false;
        }

        private bool TryRemoveDough(IMovable movable)
        {
            if (movable is PizzaDough dough && dough == CurrentPizzaDough)
            {
                CurrentPizzaDough = null;
                return true;
            }

            return false;
        }

        private bool TryAssignPizza(IMovable movable)
        {
            if (movable is PizzaBase pizza)
            {
                CurrentPizza = pizza;
                return true;
            }

            return false;
        }

        private bool TryRemovePizza(IMovable movable)
        {
            if (movable is PizzaBase pizza && pizza == CurrentPizza)
            {
                CurrentPizza = null;
                return true;
            }

            return false;
        }

        public void TriggerInteraction(PizzaDecorationEntrySystemType entryType)
        {
            OnTriggerDecoration?.Invoke(this, entryType);
        }

        public bool CanInteract()
        {
            var somethingIsMoving = ActionsManager.Me.SomethingIsMoving;
            // Holding nothing counts as valid, as does holding any decoration input provider.
            var activeMovableIsValid = Player.Me.ActiveMovable == null || Player.Me.ActiveMovable is IPizzaDecorationInputProvider;

            return !somethingIsMoving && activeMovableIsValid;
        }

        GameObject IPizzaSpawnPoint.gameObject => gameObject;
    }
}
