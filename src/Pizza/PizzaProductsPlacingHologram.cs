/*
 * Hides placement holograms on a pizza as matching decoration products are put onto it. Initialize
 * subscribes to the pizza's add and remove events and copies the configured holograms into an
 * active list. Each event schedules one delayed UpdateHolograms; events that arrive while an
 * update is pending are dropped. The update pairs each unused attached product with the nearest
 * active hologram of the same product ID, hides that hologram and takes it out of the active list.
 * Deinitialize unsubscribes and clears the pizza reference.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class PizzaProductsPlacingHologram : MonoBehaviour
    {
        /// <summary>
        /// Batches events that arrive together; for example, three additions within 0.1 s lead to a
        /// single update.
        /// </summary>
        private const float UPDATE_HOLOGRAM_SECONDS_DELAY = 0.1f;

        [SerializeField] private List<HologramData> hologramDataCollection;
        [SerializeField] private float placingDistanceMetersError = 0.05f;

        private PizzaBase PizzaToCheck { get; set; }
        private bool WillUpdateHolograms { get; set; }

        /// <summary>
        /// Holograms not yet claimed by a product; shrinks as matches are made.
        /// </summary>
        private List<HologramData> ActiveHolograms { get; set; }

        /// <summary>
        /// Products already paired with a hologram, so a later update does not claim a second
        /// hologram for them.
        /// </summary>
        private HashSet<IPizzaDecorationProduct> UsedProducts { get; set; }

        public void Initialize(PizzaBase pizzaBase)
        {
            PizzaToCheck = pizzaBase;
            PizzaToCheck.PizzaIngredientsComponent.OnDecorationProductAdded += HandleOnDecorationProductAdded;
            PizzaToCheck.PizzaIngredientsComponent.OnDecorationProductRemoved += HandleOnDecorationProductRemoved;
            ActiveHolograms = new List<HologramData>(hologramDataCollection);
            UsedProducts = new HashSet<IPizzaDecorationProduct>();
        }

        public void Deinitialize()
        {
            PizzaToCheck.PizzaIngredientsComponent.OnDecorationProductAdded -= HandleOnDecorationProductAdded;
            PizzaToCheck.PizzaIngredientsComponent.OnDecorationProductRemoved -= HandleOnDecorationProductRemoved;
            PizzaToCheck = null;
        }

        private void HandleOnDecorationProductRemoved(IPizzaDecorationProduct decorationProduct)
        {
            // Only the first event before the pending update schedules it; UpdateHolograms clears
            // the flag when it runs.
            if (WillUpdateHolograms)
                return;

            WillUpdateHolograms = true;
            Game.Coroutines.StartWaitForSeconds(UpdateHolograms, UPDATE_HOLOGRAM_SECONDS_DELAY);
        }

        private void HandleOnDecorationProductAdded(IPizzaDecorationProduct decorationProduct)
        {
            if (WillUpdateHolograms)
                return;

            WillUpdateHolograms = true;
            Game.Coroutines.StartWaitForSeconds(UpdateHolograms, UPDATE_HOLOGRAM_SECONDS_DELAY);
        }

        private void UpdateHolograms()
        {
            // The delayed update can arrive after Deinitialize; then it only clears the flag.
            if (PizzaToCheck == null || PizzaToCheck.PizzaIngredientsComponent == null)
            {
                WillUpdateHolograms = false;
                return;
            }

            foreach (var product in PizzaToCheck.PizzaIngredientsComponent.AttachedProducts)
            {
                if (UsedProducts.Contains(product))
                    continue;

                var hologram = FindClosestHologram(product);
                if (hologram != null)
                {
                    hologram.HologramMeshRenderer.gameObject.SetActive(false);
                    UsedProducts.Add(product);
                    // Dropped from the active list so no later product can match the same
                    // hologram.
                    ActiveHolograms.Remove(hologram);
                }
            }

            WillUpdateHolograms = false;
        }

        private HologramData FindClosestHologram(IPizzaDecorationProduct product)
        {
            var productBounds = product.MainMeshRenderer.bounds;

            HologramData closest = null;
            var closestDistance = float.MaxValue;

            for (var i = 0; i < ActiveHolograms.Count; i++)
            {
                var hologram = ActiveHolograms[i];
                // Only holograms with the same product ID are candidates. With none left, null is
                // returned and the product stays unused for a later update.
                if (product.ProductID != hologram.ProductID)
                    continue;

                var hologramBounds = hologram.HologramMeshRenderer.bounds;
                var distance = Vector3.Distance(productBounds.center, hologramBounds.center);

                // Because of <=, a later hologram at an equal distance replaces an earlier one;
                // with two at 0.2 m, the second is kept.
                if (closest == null || distance <= closestDistance)
                {
                    closest = hologram;
                    closestDistance = distance;
                }
            }

            return closest;
        }

        /// <summary>
        /// Serialized pair of a product ID and the renderer that marks its placement spot.
        /// </summary>
        [System.Serializable]
        private class HologramData
        {
            [SerializeField] private int productID;
            [SerializeField] private MeshRenderer hologramMeshRenderer;

            public int ProductID => productID;
            public MeshRenderer HologramMeshRenderer => hologramMeshRenderer;
        }
    }
}
