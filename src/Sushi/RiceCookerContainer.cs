/*
 * Holds the rice cooker's ingredients as attached parts and virtual fluid parts, and keeps a gram
 * total per product id and an overall quantity that capacity checks read. Every attach, detach or
 * virtual add recomputes both and raises IngredientsModified, which RiceCooker passes on to its
 * own listeners. The per-frame Update is overridden to do nothing, and saving uses its own save
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sushi
{
    public class RiceCookerContainer : Container
    {
        public event Action IngredientsModified;
        [SerializeField] private float maximumQuantityUnits = 2000;

        private Dictionary<int, float> currentIngredients = new Dictionary<int, float>();

        public float CurrentQuantityUnits { get; private set; }
        public bool IsFull => CurrentQuantityUnits >= maximumQuantityUnits;
        public bool IsEmpty => CurrentQuantityUnits <= 0;
        /// <summary>
        /// Never negative: with a maximum of 2000 and 2300 inside it returns 0.
        /// </summary>
        public float QuantityCanTake => Mathf.Clamp(maximumQuantityUnits - CurrentQuantityUnits, 0f, maximumQuantityUnits);
        public float MaximumQuantityUnits => maximumQuantityUnits;

        public override bool SaveInDefaultSave => false;

        /// <summary>
        /// Recomputes the per-id totals first, so the result reflects the current parts.
        /// </summary>
        public void GetCurrentIngredients(Dictionary<int, float> result)
        {
            UpdateCurrentQuantityUnits();
            
            ContainerHelpers.Add(result, currentIngredients);
        }

        /// <summary>
        /// Left empty, so the base container's per-frame Update never runs here.
        /// </summary>
        public override void Update()
        {
        }

        public void Clear()
        {
            ContainerHelpers.ClearAllContains(this, null);
            IngredientsModified?.Invoke();
        }

        /// <summary>
        /// Totals are refreshed even when the attach fails, but the event fires only on success.
        /// </summary>
        protected override bool PartAttached(ProductPart productPart)
        {
            bool result = base.PartAttached(productPart);
            
            UpdateCurrentQuantityUnits();
            if (result)
                IngredientsModified?.Invoke();
            
            return result;
        }

        public override bool MovableDetached(IMovable movable)
        {
            bool result = base.MovableDetached(movable);
            
            UpdateCurrentQuantityUnits();
            if (result)
                IngredientsModified?.Invoke();
            
            return result;
        }

        public override void AddVirtualProductToContainer(ProductPartStats newPPS, float pQuantity)
        {
            base.AddVirtualProductToContainer(newPPS, pQuantity);
            
            UpdateCurrentQuantityUnits();
            IngredientsModified?.Invoke();
        }

        /// <summary>
        /// Rebuilds the per-id totals from scratch; virtual parts add their fluid ingredients id by
        /// id.
        /// </summary>
        public void UpdateCurrentQuantityUnits()
        {
            currentIngredients.Clear();
            foreach (var partInContainer in parts)
            {
                currentIngredients.SafeAdd(partInContainer.ID, partInContainer.Quantity);
            }
            
            foreach (var virtualPart in virtualProductPartStats)
            {
                foreach (KeyValuePair<int, float> gramsOfId in virtualPart.GetFluidIngredients(virtualPart.quantity))
                {
                    currentIngredients.SafeAdd(gramsOfId.Key, gramsOfId.Value);
                }
            }
            
            // The overall total is the parts' quantities plus FluidsQuantity, not the sum of the
            // per-id totals.
            CurrentQuantityUnits = parts.Sum(x => x.Quantity) + FluidsQuantity;
        }

        protected override MovableSave GetSavePack()
        {
            return new RiceCookerContainerSave().Set(this);
        }
    }
}
