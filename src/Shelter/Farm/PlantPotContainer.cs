/*
 * Collects poured ingredients into a plant pot up to a fixed capacity, keyed by product ID.
 * Virtual product sphere hits are turned into per-ingredient amounts, with mixtures split into
 * their fluid ingredients. Those amounts go to AddIngredientsQuantity, which clamps the total to
 * maximumQuantityUnits and scales each ingredient down to the part that fit. OnIngredientChange,
 * OnFull and OnEmpty report changes to listeners such as PlantPotVisual.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shelter.Farm
{
    public class PlantPotContainer : MonoBehaviour, IVirtualSphereHitHandler,
                                     IPlantPotComponent
    {
        public Action OnIngredientChange;
        public Action OnFull;
        public Action OnEmpty;

        [SerializeField] private float maximumQuantityUnits = 100f;
        [SerializeField] private List<Collider> virtualSphereHitValidColliders;
        private PlantPot owner;

        public Dictionary<int, float> CurrentIngredients { get; private set; } =
            new Dictionary<int, float> ();

        public bool IsFull => CurrentQuantityUnits == maximumQuantityUnits;
        public float CurrentQuantityUnits { get; private set; }

        public PlantPot Owner => owner;

        /// <summary>
        /// Non-mixture parts multiply their share by the sphere quantity, while mixtures take their
        /// amounts from GetFluidIngredients. Amounts for the same ID from several parts meet in one
        /// dictionary before being added.
        /// </summary>
        public void OnVirtualProductSphereHit (VirtualProductSphereTrigger sphere)
        {
            var productInfos = new Dictionary<int, float> ();
            foreach (KeyValuePair<ProductPartStats, float> virtualProductInfo
                     in sphere.virtualProducts)
            {
                if (virtualProductInfo.Key.productID ==
                    Constants.Me.fluidInfos.MixtureID)
                {
                    foreach (var fluidData
                             in virtualProductInfo.Key.GetFluidIngredients (
                                 sphere.quantity))
                    {
                        ContainerHelpers.SafeAdd (productInfos, fluidData.Key,
                                                  fluidData.Value);
                    }
                }
                else
                {
                    ContainerHelpers.SafeAdd (productInfos,
                                              virtualProductInfo.Key.productID,
                                              virtualProductInfo.Value
                                              * sphere.quantity);
                }
            }

            AddIngredientsQuantity (productInfos);
        }

        /// <summary>
        /// Example: capacity 100, current 80, pouring A 30 and B 10 gives 40, which exceeds the
        /// cap. Quantity becomes 20, the pot is marked full and OnFull fires. The ratio 20/40 then
        /// adds 15 of A and 5 of B. Landing exactly on the cap takes the else branch, so OnFull is
        /// not raised there. An empty dictionary sums to 0 and adds nothing.
        /// </summary>
        public void AddIngredientsQuantity (
            Dictionary<int, float> ingredients)
        {
            if (IsFull)
            {
                return;
            }

            var quantity =
                ingredients.Sum (element => element.Value);
            var allQuantity = quantity;

            if (CurrentQuantityUnits + quantity > maximumQuantityUnits)
            {
                quantity = maximumQuantityUnits - CurrentQuantityUnits;
                CurrentQuantityUnits = maximumQuantityUnits;
                OnFull?.Invoke ();
            }
            else
            {
                CurrentQuantityUnits += quantity;
            }

            if (quantity <= 0)
            {
                return;
            }

            // Each ingredient is scaled by the share of the poured amount that fit under the cap.
            var leftQuantityPercentage = quantity / allQuantity;
            foreach (KeyValuePair<int, float> product in ingredients)
            {
                var currentValue = product.Value * leftQuantityPercentage;
                ContainerHelpers.SafeAdd (CurrentIngredients, product.Key,
                                          currentValue);
                // Raised once per ingredient entry, not once per pour.
                OnIngredientChange?.Invoke ();
            }
        }

        /// <summary>
        /// Marks the pot full without recording any ingredients.
        /// </summary>
        public void FillManually ()
        {
            CurrentQuantityUnits = maximumQuantityUnits;
            OnFull?.Invoke ();
        }

        public bool IsSphereHitColliderValid (Collider collider)
        {
            return virtualSphereHitValidColliders.Contains (collider);
        }

        public void Empty ()
        {
            // Listeners run before the contents are cleared, so they can still read them.
            OnEmpty?.Invoke ();
            CurrentIngredients.Clear ();
            CurrentQuantityUnits = 0f;
        }

        public void SetOwner (PlantPot owner)
        {
            this.owner = owner;
        }
    }
}
