/*
 * Decides which clickable objects to highlight while a nigiri is being shaped, based on the
 * current nigiri's progress. Each update rebuilds the outliner's target list. Rice parts with
 * enough quantity are added while the stand has a free spawn point. For an unwrapped nigiri, nori
 * pieces are added once toppings are attached and wrapping is allowed; otherwise placeable
 * toppings and wasabi are added once the shape reaches its proper range. With no current nigiri
 * set, only rice is outlined, and OnExit expires the outliner.
 */
using System.Collections.Generic;

namespace Sushi.NigiriCreation
{
    public class ShapingStateOutlineLogic
    {
        private const int NORI_SHEET_PIECE_PRODUCT_ID = 6048;
        private const int WASABI_PRODUCT_ID = 6039;

        private Nigiri currentNigiri;

        private readonly StandInteractionsOutliner interactionsOutliner = new StandInteractionsOutliner();
        /// <summary>
        /// Holds the containers already handled in this update, so parts inside one container are
        /// outlined through that container once instead of one by one.
        /// </summary>
        private readonly HashSet<Container> outlinedContainers = new HashSet<Container>();

        public void SetCurrentNigiri(Nigiri selectedNigiri)
        {
            currentNigiri = selectedNigiri;
        }

        public void OnUpdate(CreationStateContext context, Clickable hoveredClickable)
        {
            // Fills the outliner's own list in place, then asks the outliner to refresh from it.
            UpdateOutlinedObjects(context.Products, context.Stand.SlotSpawnPointManager.HasAnyEmptySpawnPoint(), hoveredClickable, interactionsOutliner.objectsToOutline);

            interactionsOutliner.UpdateOutlinedObjects();
        }

        public void OnExit()
        {
            interactionsOutliner.Expire();
        }

        private void UpdateOutlinedObjects(ProductProviderCollection productsProvider, bool hasAnyEmptySpawnPoint,
            Clickable hoveredClickable, List<Clickable> targetList)
        {
            //Collect outlined objects
            targetList.Clear();
            outlinedContainers.Clear();

            //Register hovered container first
            if (hoveredClickable is ProductPart part && part.AttachedMovable is Container container)
            {
                // Adding the hovered part's container in advance makes AddProducts see it as
                // already handled, so that container is left out of the outline while hovered.
                outlinedContainers.Add(container);
            }

            //Add rice if any place left
            if (hasAnyEmptySpawnPoint)
            {
                OutlineRiceBlobs(productsProvider, targetList);
            }

            //Skip if there is no nigiri or it is already wrapped
            if (currentNigiri == null || currentNigiri.HasNoriWrap)
            {
                return;
            }

            //Add products based on current dish state
            if (currentNigiri.AttachedProducts.Count > 0)
            {
                // Once any topping is attached, only nori is offered, and only if the nigiri
                // allows wrapping.
                if (currentNigiri.CanWrapNori())
                {
                    AddProducts(productsProvider, targetList, NORI_SHEET_PIECE_PRODUCT_ID);
                }
            }
            else if (currentNigiri.ShapeProgress >= currentNigiri.ProperShapeRange.x)
            {
                // Toppings and wasabi are offered only after shape progress reaches the lower
                // bound of the proper range. For example, with a range starting at 0.6, a progress
                // of 0.5 outlines rice only.
                GetSashimiObjects(productsProvider, targetList);

                if (currentNigiri.CanAddWasabi())
                {
                    AddProducts(productsProvider, targetList, WASABI_PRODUCT_ID);
                }
            }
        }

        private void GetSashimiObjects(ProductProviderCollection productsProvider, List<Clickable> targetList)
        {
            foreach (int productId in productsProvider.ProductIds)
            {
                // Every provided product that may go on a nigiri is added, not just the first one
                // found.
                if (SushiProductUsabilityHelper.CanProductBePlacedOnNigiri(productId))
                {
                    AddProducts(productsProvider, targetList, productId);
                }
            }
        }

        private void AddProducts(ProductProviderCollection productsProvider, List<Clickable> targetList, int productId)
        {
            // A product that the context does not provide is skipped silently.
            if (productsProvider.TryGetProvider(productId, out var provider) == false)
            {
                return;
            }

            // The spawner, when present, is outlined alongside the existing parts.
            if (provider.Spawner != null)
            {
                targetList.Add(provider.Spawner);
            }

            var productParts = provider.ExistingParts;
            foreach (ProductPart part in productParts)
            {
                var containerFromPart = part.AttachedMovable as Container;
                if (containerFromPart != null)
                {
                    if (outlinedContainers.Add(containerFromPart))
                    {
                        targetList.Add(containerFromPart);
                    }
                }
                else
                {
                    targetList.Add(part);
                }
            }
        }

        private void OutlineRiceBlobs(ProductProviderCollection productsProvider, List<Clickable> targetList)
        {
            // Rice is walked in the configured best-to-worst order, so better rice appears earlier
            // in the target list.
            var bestToWorstRiceCollection = Game.Configurations.Sushi.Rice.BestToWorstRiceCollection;

            foreach (int riceProductId in bestToWorstRiceCollection)
            {
                if (productsProvider.TryGetProvider(riceProductId, out ContextProductProvider riceProductProvider))
                {
                    var existingRiceProductParts = riceProductProvider.ExistingParts;
                    foreach (ProductPart existingRiceProductPart in existingRiceProductParts)
                    {
                        // Parts that are too small to form a nigiri are not outlined.
                        if (NigiriStandHelpers.HasEnoughQuantityToCreateNigiri(existingRiceProductPart))
                        {
                            targetList.Add(existingRiceProductPart);
                        }
                    }
                }
            }
        }
    }
}
