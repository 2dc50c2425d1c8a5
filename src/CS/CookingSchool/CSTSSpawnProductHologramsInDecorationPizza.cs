/*
 * Setup element that places a product-placing hologram on each pizza sitting in a decoration spot,
 * choosing the template by pizza size. Each instance is parented to the pizza, reset to its local
 * origin, initialized with that pizza and then tracked. On disable, every tracked hologram is
 * deinitialized, then destroyed, and the list is emptied; applying twice without a disable stacks
 * copies.
 */
using System;
using System.Collections.Generic;
using Pizza;
using Pizza.Decoration;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CS.CookingSchool
{
    public class CSTSSpawnProductHologramsInDecorationPizza : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField]
        private List<HologramData> hologramDataCollection;

        private List<PizzaProductsPlacingHologram> CreatedHologramInstances { get; set; } = new List<PizzaProductsPlacingHologram>();
        
        [ContextMenu("Apply")]
        public void Apply()
        {
            var decorationFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
            if (decorationFlowManager == null)
            {
                return;
            }

            foreach (PizzaDecorationSpot spot in decorationFlowManager.DecorationSpots)
            {
                if (spot.CurrentPizza != null && spot.CurrentPizza != null)
                {
                    var targetTemplate = this.FindHologramForPizzaSize(spot.CurrentPizza.PizzaSize);
                    if (targetTemplate != null)
                    {
                        var instance = Object.Instantiate(targetTemplate, Vector3.zero, Quaternion.identity, spot.CurrentPizza.transform);
                        instance.transform.localPosition = Vector3.zero;
                        instance.transform.localRotation = Quaternion.identity;
                        // Initialize receives the pizza the hologram sits on; OnDisable pairs it
                        // with Deinitialize before destroying the object.
                        instance.Initialize(spot.CurrentPizza);
                        CreatedHologramInstances.Add(instance);
                    }
                }
            }
        }

        protected virtual void OnDisable()
        {
            // Deinitialize runs for every hologram in a first pass, before a second pass destroys
            // their GameObjects.
            CreatedHologramInstances.ForEach(element => element.Deinitialize());
            CreatedHologramInstances.ForEach(element => Destroy(element.gameObject));
            CreatedHologramInstances.Clear();
        }

        private PizzaProductsPlacingHologram FindHologramForPizzaSize(PizzaSize pizzaSize)
        {
            // Returns the first entry whose size matches, or null, in which case Apply skips that
            // spot.
            return this.hologramDataCollection.Find(element => element.PizzaSize == pizzaSize)?.ProductsHologramTemplate ?? null;
        }
        
        [Serializable]
        private class HologramData
        {
            [SerializeField]
            private PizzaSize pizzaSize;
            [SerializeField]
            private PizzaProductsPlacingHologram productsHologramTemplate;

            public PizzaSize PizzaSize => this.pizzaSize;
            public PizzaProductsPlacingHologram ProductsHologramTemplate => this.productsHologramTemplate;
        }
    }
}
