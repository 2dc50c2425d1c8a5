/*
 * Outlines scene containers whose ID is listed and whose contents match the configured fluids,
 * products and part masses. When no contents are configured, it outlines listed containers that
 * are empty instead. Apply checks every Container at once, and containers bought while this
 * component is enabled are checked again through the OnBuy events of GUIBoxOfStuff and Stack. Both
 * paths share TryOutlineContainer, and OutlineContainer draws with either the container's own
 * outline ID or a custom one.
 */
using System.Linq;
using CS.CookingSchool;
using UnityEngine;
using LanleTix;
using static Shelter.Tutorial.CSShelterExtensions;

namespace Shelter.Tutorial
{
    public class CSTSHighlightContainerWithProducts : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool onoff = true;

        [SerializeField]
        private int[] containersIDs;

        [SerializeField]
        private ProductWithQuantity[] fluids;
        [SerializeField]
        private ProductWithQuantity[] products;
        [SerializeField]
        private ProductPartCountMass[] productPartCountMasses;

        [SerializeField]
        private bool highlightAnyIfEmptyNotFound;

        [SerializeField]
        private bool useCustomOutlineId;
        [SerializeField]
        private int customOutlineId;

        [SerializeField]
        private bool atFinale;

        public bool AtFinale => atFinale;

        /// <summary>
        /// Empty mode holds only outside the finale, and only when fluids, products and
        /// productPartCountMasses are all null or empty. Any non-empty list switches to content
        /// matching.
        /// </summary>
        private bool ShouldHighlightEmpty()
        {
            return !AtFinale && ((fluids == null || fluids.Length == 0) && (products == null || products.Length == 0) && (productPartCountMasses == null || productPartCountMasses.Length == 0));
        }


        [ContextMenu("Apply")]
        public void Apply()
        {
            var containers = FindObjectsOfType<Container>();

            var foundAnyWithProducts = false;

            foreach (var container in containers)
            {
                if (TryOutlineContainer(container))
                    foundAnyWithProducts = true;
            }


            // Fallback for empty mode: when highlightAnyIfEmptyNotFound is set and no empty listed
            // container was found, every container with a listed ID is outlined regardless of
            // contents. For example, with containersIDs {4} and every container 4 already holding
            // something, they all still get outlined.
            if (!foundAnyWithProducts && ShouldHighlightEmpty() && highlightAnyIfEmptyNotFound)
            {
                foreach (var container in containers)
                {
                    if (containersIDs.Contains(container.id))
                        OutlineContainer(container);
                }
            }
        }

        private void OnEnable()
        {
            CS.GUI.GUIBoxOfStuff.OnBuy += HandleOnBuy;
            Stack.OnBuy += HandleOnBuy;
        }

        private void OnDisable()
        {
            CS.GUI.GUIBoxOfStuff.OnBuy -= HandleOnBuy;
            Stack.OnBuy -= HandleOnBuy;
        }

        private void HandleOnBuy(Clickable boughtItem)
        {
            if (boughtItem is Container container)
                TryOutlineContainer(container);
        }

        private bool TryOutlineContainer(Container container)
        {
            // There are two alternatives, because && binds tighter than ||. In empty mode, a
            // listed container must be empty; otherwise, a listed container must hold the required
            // fluids, products and part masses.
            if (ShouldHighlightEmpty() && container.IsEmpty() && containersIDs.Contains(container.id) ||
                !ShouldHighlightEmpty() && containersIDs.Contains(container.id) && container.ContainerHasFluidsAndProducts(fluids, products) && container.ContainerHasPartCountMass(productPartCountMasses))
            {
                OutlineContainer(container);
                return true;
            }

            return false;
        }

        private void OutlineContainer(Container container)
        {
            if (useCustomOutlineId)
            {
                var presetID = container.OutlineID;
                container.OutlineID = customOutlineId;
                container.ShowOutline(onoff, false);
                container.OutlineID = presetID;
            }
            else
            {
                container.ShowOutline(onoff, false);
            }
        }

    }
}
