/*
 * Static checks used by the nigiri stand. They decide whether a component type can be applied,
 * given the nigiris on the stand or its empty slots, and whether a hovered clickable is a valid
 * source for that component. Rice helpers find the best rice blob that holds enough for one
 * nigiri. One nigiri's worth of rice is read from the quantity stat of product group 6000. The
 * decoration input helper turns a hovered part or spawner into a ProductDecorationInput.
 */
using System;
using Sushi.NigiriCreation;
using UnityEngine;
using WI;

namespace Sushi
{
    public static class NigiriStandHelpers
    {
        /// <summary>
        /// Sashimi, Nori and Wasabi ask the interaction component whether any nigiri passes that
        /// decorating state's selection test. Rice needs at least one empty slot. Invalid and
        /// unknown types throw.
        /// </summary>
        public static bool CanUseComponentOnStand(NigiriComponent.ComponentType componentType,
                                                  NigiriCreationStand stand)
        {
            switch (componentType)
            {
                case NigiriComponent.ComponentType.Sashimi:
                    return stand.InteractionComponent.
                                 IsThereNigiriMatchingCriteria(NigiriSashimiDecoratingState.IsNigiriValidForSelection);
                case NigiriComponent.ComponentType.Nori:
                    return stand.InteractionComponent.
                                 IsThereNigiriMatchingCriteria(NigiriNoriDecoratingState.IsNigiriValidForSelection);
                case NigiriComponent.ComponentType.Wasabi:
                    return stand.InteractionComponent.IsThereNigiriMatchingCriteria(
                        NigiriWasabiDecoratingState.IsNigiriValidForSelection);
                case NigiriComponent.ComponentType.Rice:
                    return stand.SlotSpawnPointManager.GetFirstEmpty() != null;
                case NigiriComponent.ComponentType.Invalid:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// For Sashimi and Nori, a ProductPart is always accepted. Any other source must be a
        /// Product whose cost is within the player's cash: cost 30 with 25 cash gives false, and
        /// cost 25 gives true. Wasabi and Rice accept only blobs that hold enough quantity.
        /// </summary>
        public static bool CanUseClickableToChangeState(NigiriComponent.ComponentType componentType, Clickable sourceClickable)
        {
            switch (componentType)
            {
                case NigiriComponent.ComponentType.Sashimi:
                case NigiriComponent.ComponentType.Nori:
                    if (!(sourceClickable is ProductPart))
                    {
                        return sourceClickable is Product p &&
                               p.Cost <= PlayerStats.Me.Cash;
                    }

                    return true;
                case NigiriComponent.ComponentType.Wasabi:
                    return (sourceClickable is BlobProductPart wasabiBlob) &&
                           IsEnoughWasabiForDecoration(wasabiBlob);
                case NigiriComponent.ComponentType.Rice:
                    return (sourceClickable is BlobProductPart bp) && HasEnoughQuantityToCreateNigiri(bp);
                case NigiriComponent.ComponentType.Invalid:
                default:
                    throw new ArgumentOutOfRangeException(nameof(componentType), componentType, null);
            }
        }
        
        /// <summary>
        /// Uses &gt;= against the configured grams per decoration, so a blob holding exactly that
        /// amount qualifies.
        /// </summary>
        public static bool IsEnoughWasabiForDecoration(BlobProductPart wasabiBlob)
        {
            return wasabiBlob.stats.quantity >= Game.Configurations.Sushi.Nigiri.WasabiGramsPerOneNigiriDecoration;
        }

        /// <summary>
        /// A ProductPart is checked before a Product. A part becomes the selected product, a
        /// Product spawner is passed by ID, and any other clickable throws ArgumentException.
        /// </summary>
        public static ProductDecorationInput GetProductDecorationStateInput(Clickable hoveredClickable)
        {
            if (hoveredClickable is ProductPart hoveredProductPart)
            {
                return ProductDecorationInput.GetUseSelectedProduct(hoveredProductPart);
            }
            if (hoveredClickable is Product spawner)
            {
                return ProductDecorationInput.GetUseSpawner(spawner.ID);
            }

            throw new ArgumentException($"Can't create product provider for given clickable {hoveredClickable}");
        }

        /// <summary>
        /// Rice IDs are tried in the configured best-to-worst order, and the first ID that has a
        /// qualifying blob wins. When none qualify, result is null and the method returns false.
        /// </summary>
        public static bool TryGetBestQualityRiceBlobForToCreateNigiri(ProductProviderCollection productProviderCollection, out BlobProductPart result)
        {
            foreach (int riceId in Game.Configurations.Sushi.Rice.BestToWorstRiceCollection)
            {
                if (TryGetRiceBlobWithNigiriRequiredQuantity(riceId, productProviderCollection, out result))
                {
                    return true;
                }
            }

            result = null;
            return false;
        }

        /// <summary>
        /// result is set to null first so the out value is always assigned. If the provider's first
        /// match is not a BlobProductPart, the as-cast gives null and the method reports failure.
        /// </summary>
        public static bool TryGetRiceBlobWithNigiriRequiredQuantity(int riceId, 
                                                                     ProductProviderCollection productProviderCollection, out BlobProductPart result)
        {
            result = null;
            if (productProviderCollection.TryGetProvider(riceId,  out ContextProductProvider riceProvider))
            {
                result = riceProvider.GetFirstOrDefault(HasEnoughQuantityToCreateNigiri) as BlobProductPart;
            }

            return result != null;
        }

        public static bool HasEnoughQuantityToCreateNigiri(ProductPart productPart)
        {
            return HasEnoughQuantityToCreateNigiri(productPart.stats.quantity);
        }

        /// <summary>
        /// The quantity must hold at least one whole portion. With a portion of 50, 49 gives
        /// floor(0.98) = 0, which is false, and 50 gives 1, which is true.
        /// </summary>
        public static bool HasEnoughQuantityToCreateNigiri(float quantity)
        {
            return Mathf.FloorToInt(quantity / GetNigiriRiceAmount()) > 0;
        }
        
        /// <summary>
        /// Reads product group 6000's quantity on every call, so a change to that stat affects the
        /// checks at once.
        /// </summary>
        public static float GetNigiriRiceAmount()
        {
            return ProductsManager.Me.GetProductGroup(6000).stats.quantity;
        }
    }
}
