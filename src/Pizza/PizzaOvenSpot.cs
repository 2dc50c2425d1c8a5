/*
 * An oven slot that holds one pizza. Its registration events keep CurrentPizza in step:
 * registering a PizzaBase sets it and raises the static PizzaAttached, and unregistering the
 * current pizza clears it and raises PizzaDetached. Each frame, when the spot is hovered, holds a
 * pizza, and the player holding a peel presses the special action, it raises OnTriggerDecoration.
 * PizzaOvenFlowManager uses that event to start its oven flow.
 */
using System;
using DarkTonic.MasterAudio;
using DG.Tweening;
using static Game;
using UnityEngine;

namespace Pizza
{
    /// <summary>
    /// Pizza oven spot. 
    /// </summary>
    public class PizzaOvenSpot : TableSpawnPoint, IPizzaSpawnPoint
    {
        [SerializeField] private Transform cameraPosition;
        [SerializeField] private Transform pizzaPeelStartAnimationPosition;
        [SerializeField] private PizzaOvenTrigger pizzaOvenTrigger;
        
        public static event Action<PizzaBase, PizzaOvenSpot> PizzaAttached;
        public static event Action<PizzaBase, PizzaOvenSpot> PizzaDetached;
        public event Action<PizzaOvenSpot> OnTriggerDecoration;
        public PizzaBase CurrentPizza { get; set; }
        
        public Transform WhereToMoveCamera => cameraPosition;

        public Transform PizzaPeelStartAnimationPosition => pizzaPeelStartAnimationPosition;

        public PizzaOvenTrigger PizzaOvenTrigger => pizzaOvenTrigger;

        /// <summary>
        /// This uses the spot's own trigger count, separate from the oven's incineration trigger.
        /// </summary>
        public bool IsTrashOnSpawnPoint => pizzaOvenTrigger.CountOfObjectsInTrigger > 0;
        
        GameObject IPizzaSpawnPoint.gameObject => gameObject;

        public override void Start()
        {
            base.Start();
            MovableRegistered += AssignPizza;
            MovableUnregistered += RemovePizza;
        }

        public override void Update()
        {
            base.Update();

            // InternalCanInteract comes first, so the button is read only when the spot holds a
            // pizza.
            if (Game.KitchenServices.KitchenInput.hoveredClickable == this && InternalCanInteract() && CanInteract())
            {
                TriggerInteraction();
            }
        }

        public void ResetTrigger()
        {
            pizzaOvenTrigger.ResetTrigger();
        }

        public void TriggerInteraction()
        {
            OnTriggerDecoration?.Invoke(this);
        }

        /// <summary>
        /// Clicks do nothing here. Interaction happens through the hover check in Update or through
        /// PizzaOvenStand.
        /// </summary>
        public override void OnLeftClick()
        {
            
        }

        private void RemovePizza(IMovable movable)
        {
            // Only the current pizza clears the slot; unregistering any other movable leaves it as
            // it is.
            if (movable is PizzaBase pizza && pizza == CurrentPizza)
            {
                CurrentPizza = null;
                PizzaDetached?.Invoke(pizza, this);
            }
        }
        
        /// <summary>
        /// Any registered pizza replaces CurrentPizza, with no check for one already there.
        /// </summary>
        private void AssignPizza(IMovable movable)
        {
            if (movable is PizzaBase pizza)
            {
                CurrentPizza = pizza;
                PizzaAttached?.Invoke(pizza, this);
            }
        }

        private bool CanInteract()
        {
            return Player.Me.ActiveMovable is PizzaPeel && Game.Input.SpecialAction.GetButtonDown(true, "pizza_decorate");
        }
        
        private bool InternalCanInteract()
        {
            return CurrentPizza != null;
        }

        private void OnDestroy()
        {
            MovableRegistered -= AssignPizza;
            MovableUnregistered -= RemovePizza;
        }
    }
}
