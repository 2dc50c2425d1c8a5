/*
 * Acts as the dough machine's mixer container on top of the shared Container behavior. A
 * successful attach, detach or virtual product addition raises a specific event followed by
 * OnIngredientsModified, so listeners can follow the contents without polling. Clear raises only
 * the general event. Left clicks route the player's active movable and this container through the
 * context strategy controller. Helper methods report any non-ProductPart movable among the nested
 * contents. The dough mesh starts hidden and is shown through SetDoughActive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pizza
{
    using CS.GUI;

    using UnityEngine;

    public class PizzaDoughMachineMixerContainer : Container
    {
        [Header("PizzaDoughMachineMixerContainer")]
        [SerializeField] private GameObject doughMesh;

        public event Action OnIngredientsModified;
        public event Action OnIngredientAdded;
        public event Action OnIngredientRemoved;

        public override void Start()
        {
            base.Start();

            SetDoughActive(false);
        }

        /// <summary>
        /// Left empty so the base class's per-frame update does not run for this container.
        /// </summary>
        public override void Update()
        {
            //don`t do anything
        }

        public override void OnLeftClick()
        {
            // Requires something in the player's hands: the held movable is the source and this
            // container is the target.
            if (!CanBeClicked || Player.Me.ActiveMovable == null)
                return;

            var ingredientContainerContext = gameObject.GetComponent<ContextObjectData>();
            var playerMovableContext = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();

            ContextStrategyController.Me.Execute(playerMovableContext, ingredientContainerContext);
        }

        public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
        {
            base.OnHover(over, beforeClick, lookForRange);
        }

        public bool ContainAnyUnwantedMovable()
        {
            // Anything among the nested movables that is not a ProductPart counts as unwanted.
            return MovablesRecursive.Any(movable => movable is not ProductPart);
        }

        public IEnumerable<IMovable> GetAllUnwantedMovable()
        {
            return MovablesRecursive.Where(movable => movable is not ProductPart);
        }

        public void Clear()
        {
            // Clearing raises only OnIngredientsModified, not OnIngredientRemoved.
            this.ClearAllContains();
            OnIngredientsModified?.Invoke();
        }

        public void SetDoughActive(bool active)
        {
            if (doughMesh != null)
            {
                doughMesh.SetActive(active);
            }
        }

        public override bool MovableAttached(IMovable movable)
        {
            bool isAttached = base.MovableAttached(movable);

            if (isAttached)
            {
                // Raised only when the base accepted the attach; the specific event fires before
                // the general one.
                OnIngredientAdded?.Invoke();
                OnIngredientsModified?.Invoke();
            }

            return isAttached;
        }

        public override bool MovableDetached(IMovable movable)
        {
            bool isDetached = base.MovableDetached(movable);

            if (isDetached)
            {
                OnIngredientRemoved?.Invoke();
                OnIngredientsModified?.Invoke();
            }

            return isDetached;
        }

        public override void AddVirtualProductToContainer(ProductPartStats newPPS, float pQuantity)
        {
            base.AddVirtualProductToContainer(newPPS, pQuantity);

            OnIngredientAdded?.Invoke();
            OnIngredientsModified?.Invoke();
        }

        protected override void sendInfoToHoverWindow()
        {
            // Hover info is not shown while the container is attached to the movable in the
            // player's hand.
            if (!IsAttachedToMovableInHand)
            {
                GUIKitchen.Me.hoverWindow.Show(this);
            }
        }

        public override ISavePack SaveYourself()
        {
            return new Saves.PizzaDoughMachineMixerContainerSave().Set(this);
        }
    }
}
