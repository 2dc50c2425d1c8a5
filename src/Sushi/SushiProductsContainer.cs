/*
 * Holds an amount of one kind of sushi product, up to maxCapacity. It is filled from a held bemar
 * or through AddProduct and drawn down by DecreaseProductWeight. The main and assigned product
 * IDs, together with the isEmpty flag, decide what may be added. A button press while hovering
 * clears everything.
 */
using Pizza;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    [RequireComponent(typeof(ContextObjectData))]
    public class SushiProductsContainer : SpawnPoint
    {
        [Header("Sushi Products Container")]
        [SerializeField] int maxCapacity;
        [SerializeField] Transform fillTransform;

        ContextObjectData myContextData;
        int assignedProductId;
        int mainProductId;
        int currentCapacity;
        int singleProductWeight;
        bool isEmpty = true;
        BemarInsidesType currentInsidesType;
        GameObject insidesObject;

        public int Capacity => maxCapacity;
        public int Quantity => currentCapacity;
        public int AssignedProductId => assignedProductId;
        public int MainProductId => mainProductId;
        public BemarInsidesType CurrentInsidesType => currentInsidesType;

        public override void Awake()
        {
            base.Awake();
            myContextData = GetComponent<ContextObjectData>();
        }

        public override void Update()
        {
            base.Update();

            // Emptying is offered only while the container is hovered and holds some amount.
            if (!IsHovered || currentCapacity <= 0) return;

            if (Game.Input.SpecialAction.GetButtonDown(true, "sushi_empty_container")) EmptyContainer();
        }

        public override void OnLeftClick()
        {
            var hand = Player.Me.ActiveMovable as BemarBase;
            if (hand != null)
            {
                // A bemar holding a different product does nothing when the container is not
                // empty.
                if (isEmpty || hand.BemarContains.CurrentContainsID == mainProductId)
                    FillContainer(hand.BemarContains);
            }
            else if (LanleTix.Extensions.IsNotNull(Player.Me.ActiveMovable))
            {
                // Any other held item is handled by the context strategy, with this container as
                // the target.
                var activeContext = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
                ContextStrategyController.Me.Execute(activeContext, myContextData);
            }
        }

        /// <summary>
        /// True while something is held and at least the amount remains: with 10 left and a weight
        /// of 10 this returns true.
        /// </summary>
        public bool CanTakeProduct(int amount) { return currentCapacity > 0 && currentCapacity >= amount; }
        public bool CanTakeProduct() { return CanTakeProduct(singleProductWeight); }
        public void DecreaseProductWeight() { DecreaseProductWeight(singleProductWeight); }

        public void DecreaseProductWeight(int amount)
        {
            currentCapacity -= amount;
            // Clamps at zero so overdrawing never leaves a negative amount, and marks the
            // container empty.
            if (currentCapacity <= 0)
            {
                currentCapacity = 0;
                isEmpty = true;
            }
        }

        void EmptyContainer()
        {
            isEmpty = true;
            currentCapacity = 0;
            // With isEmpty set, CanAddProduct does not look at these IDs, so any product may be
            // added next.
            assignedProductId = int.MinValue;
            mainProductId = int.MinValue;
            Destroy(insidesObject);
        }

        void FillContainer(BemarContainsComponent bemarContains)
        {
            isEmpty = false;
            mainProductId = bemarContains.CurrentContainsID;
            currentInsidesType = bemarContains.CurrentInsidesType;
            assignedProductId = bemarContains.CurrentContainsIDToCreate;
            // Takes only what fits: with maxCapacity 500 and 200 held, a bemar with 450 gives up
            // 300 and the container reaches 500, while a bemar with 100 gives all 100 and leaves
            // 300.
            var missingQuantity = maxCapacity - currentCapacity;
            if (bemarContains.CurrentGramsWeight >= missingQuantity)
            {
                currentCapacity += missingQuantity;
                bemarContains.TakeOutIngredient(missingQuantity, out int _);
            }
            else
            {
                currentCapacity += (int)bemarContains.CurrentGramsWeight;
                bemarContains.TakeOutIngredient(bemarContains.CurrentGramsWeight, out int _);
            }
        }

        public bool CanAddProduct(int id) { return isEmpty || mainProductId == id; }

        public void AddProduct(int productId, int amount)
        {
            // The IDs are overwritten without any check; CanAddProduct is what keeps the container
            // to a single product.
            mainProductId = productId;
            assignedProductId = mainProductId;
            // Any amount beyond maxCapacity is dropped, and adding 0 to an empty container leaves
            // it empty.
            currentCapacity = Mathf.Min(maxCapacity, currentCapacity + amount);
            currentInsidesType = BemarInsidesType.Custom;
            isEmpty = currentCapacity == 0;
        }
    }
}
