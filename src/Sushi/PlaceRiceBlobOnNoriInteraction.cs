/*
 * Lets the player scoop fixed portions of cooked rice from a hovered rice blob onto the nori of
 * the active mat content until the rice holder has enough. Each press moves one portion: a
 * fraction of the blob's stats is cloned into the holder, that mass is removed from the blob, and
 * a rice visual is added to the surface. The next rice spot is then activated for input. The
 * interaction ends on back input, when the blob is gone, or when the holder reports enough rice;
 * completion deactivates every rice spot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    public class PlaceRiceBlobOnNoriInteraction : RollingMatInteraction
    {
        private const string BACK_LOC_ID = "tut_back";
        private const string PLACE_RICE_BLOB_LOC_ID = "DLC_Sushi_makiPlaceRiceBlob";

        private SushiRiceConfiguration riceConfiguration;
        private BlobProductPart sushiRiceBlob;
        private RollingMatContent activeContent;

        protected override bool HideCursor => true;

        public override bool CanExecute(Clickable hoveredClickable)
        {
            // Only offered while the holder still needs rice, and only on product parts that pass
            // CanTakeFromProduct.
            if (!this.rollingMat.GetActiveContent().RiceHolder.HasEnoughRice && hoveredClickable is ProductPart productPart)
            {
                return CanTakeFromProduct(productPart);
            }
            
            return false;
        }

        public static bool CanTakeFromProduct(ProductPart pp)
        {
            SushiRiceConfiguration configuration = Game.Configurations.Sushi.Rice;
            
            // The part must be cooked rice holding at least one full portion.
            return configuration.IsCookedRice(pp.ID) && !(pp.Quantity < configuration.BlobOnNoriPortionQuantity);
        }

        protected override void StartExecution(Clickable hoveredClickable)
        {
            base.StartExecution(hoveredClickable);

            riceConfiguration = Game.Configurations.Sushi.Rice;
            activeContent = rollingMat.GetActiveContent();
            // If the hovered object has no BlobProductPart, this is null and the first update
            // completes the interaction.
            sushiRiceBlob = hoveredClickable.GetComponent<BlobProductPart>();

            ActivateRiceBlobSpotToInteract();
        }

        private void ActivateRiceBlobSpotToInteract()
        {
            // Uses the current blob count as the spot index, so the spot shown is the one after
            // the blobs already placed.
            activeContent.RiceHolder.RiceSurface.SetActiveRiceBlobSpot(activeContent.RiceHolder.RiceBlobCount);
        }

        protected override void UpdateExecuting()
        {
            if (!IsExecuting)
            {
                return;
            }

            if (sushiRiceBlob == null || Game.Input.RightClick.GetButtonDown(true, BACK_LOC_ID))
            {
                Complete();
                return;
            }

            HandleBlobPlacingInput();
        }

        private void HandleBlobPlacingInput()
        {
            if (HasEnoughRiceInContainer() && CanAddRiceToHolder() && Game.Input.SpecialAction.GetButtonDown(true, PLACE_RICE_BLOB_LOC_ID))
            {
                AddRiceBlob();

                if (activeContent.RiceHolder.HasEnoughRice)
                {
                    Complete();
                }
                else
                {
                    ActivateRiceBlobSpotToInteract();
                }
            }
        }

        private bool HasEnoughRiceInContainer()
        {
            return this.sushiRiceBlob.Quantity >= riceConfiguration.BlobOnNoriPortionQuantity;
        }

        private bool CanAddRiceToHolder()
        {
            // Rice can be added only while the holder is short of rice, and only if it is empty or
            // already holds rice with the same ID as this blob, so rice types never mix.
            return !activeContent.RiceHolder.HasEnoughRice && (!activeContent.RiceHolder.HasAnyRice || activeContent.RiceHolder.RiceId == sushiRiceBlob.ID);
        }

        private void AddRiceBlob()
        {
            float requiredQuantity = riceConfiguration.BlobOnNoriPortionQuantity;
            // Portion as a fraction of the blob. For example, a portion of 50 taken from a blob of
            // 200 gives a ratio of 0.25, so the cloned stats describe a quarter of the blob.
            float currentRatio = requiredQuantity / sushiRiceBlob.stats.quantity;
            ProductPartStats newPortion = sushiRiceBlob.stats.Clone(currentRatio);
            
            BlobProductHelpers.RemoveMassFromBlob(this.sushiRiceBlob, requiredQuantity, out bool _);
            
            activeContent.RiceHolder.AddRice(new SushiProductData(newPortion));

            // Read after AddRice, so the index is one below the holder's blob count at that point.
            Transform spot = this.activeContent.RiceHolder.RiceSurface.RiceBlobVisualSetups[this.activeContent.RiceHolder.RiceBlobCount - 1].BrushTransformSetup;
            this.activeContent.RiceHolder.RiceSurface.AddRiceBlobToSurface(this.activeContent.RiceHolder.RiceSurface, spot.position, spot.rotation);
        }

        protected override void OnCompleted()
        {
            base.OnCompleted();

            activeContent.RiceHolder.RiceSurface.DeactivateAllRiceBlobSpots();
        }

        protected override void GetObjectsToOutline(List<Clickable> targetList, Clickable hoveredClickable)
        {
            if (rollingMat.GetActiveContent().RiceHolder.HasEnoughRice)
            {
                return;
            }
            
            var products = this.rollingMat.ProductsProvider.AllAvailableProductParts;
            for (var index = 0; index < products.Count; index++)
            {
                var productPart = products[index];
                if (CanTakeFromProduct(productPart))
                {
                    targetList.Add(productPart);
                }
            }
        }
    }
}
