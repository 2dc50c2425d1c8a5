/*
 * Tracks what a sushi bemar holds and decides which products may be added. A product must pass an
 * optional allow-list and a configuration check that it can be cut, must match what is already
 * inside, and must fit the weight limit taken from the owning SushiBemarBase. Init must run before
 * the other members, because it finds the owner in the parent hierarchy that
 * GetMaximumGramsWeight, GetCapacity and CanAddProduct all read.
 */
using Pizza;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    public class SushiBemarContainsComponent: BemarContainsComponent
    {
        [Header("Additions")]
        [SerializeField] private bool restrictContentToAllowed;
        [SerializeField] private List<int> allowedProductsIds;
        [SerializeField] private List<BemarInsidesType> allowedInsidesTypes;
        [SerializeField] private bool skipConfigCheck;
        
        private SushiBemarBase owner;
        
        public override void Init(int containsID = int.MinValue, float gramsWeight = 0, BemarInsidesType insidesType = BemarInsidesType.None)
        {
            CurrentContainsID = containsID;
            CurrentInsidesType = insidesType;
            CurrentGramsWeight = gramsWeight;
            
            owner = GetComponentInParent<SushiBemarBase>();
            // The maximum always starts at the owner's capacity, whatever weight is passed in.
            CurrentContainsMaximumGramsWeight = owner.CapacityGrams;

            // int.MinValue marks an empty bemar. Only a non-empty init is topped up to full
            // capacity, and only when the InfiniteBemarPizzaPerk is unlocked.
            if (containsID != int.MinValue && SkillSystem.TryGetPerkStatic<InfiniteBemarPizzaPerk>(out var perkInstance) &&
                perkInstance.IsUnlock)
            {
                CurrentGramsWeight = CurrentContainsMaximumGramsWeight;
            }

            // Listeners receive the weight that was passed in; any perk top-up is held only in
            // CurrentGramsWeight.
            InvokeOnContainsSet(containsID, gramsWeight, insidesType);
            InvokeOnQuantityChanged();
        }
        
        protected override float GetMaximumGramsWeight()
        {
            // With waste allowed, the whole current maximum counts as fillable; otherwise the base
            // rule decides.
            if (!owner.AllowWasteResourcesToFill)
            {
                return base.GetMaximumGramsWeight();
            }

            return CurrentContainsMaximumGramsWeight;
        }
        
        public override float GetCapacity()
        {
            return owner.CapacityGrams;
        }
        
        public override bool CanAddProduct(int productID, float gramsWeight, BemarInsidesType insidesType)
        {
            if (restrictContentToAllowed)
            {
                // With the restriction on, the product id and the insides type must both be
                // listed; if either is missing, the product is refused.
                if (!allowedProductsIds.Contains(productID) || !allowedInsidesTypes.Contains(insidesType))
                {
                    return false;
                }
            }

            if (!skipConfigCheck)
            {
                // Sauce and custom insides skip the cutting check. Every other type must be a
                // product that the sliced-products configuration accepts for cutting.
                if (insidesType != BemarInsidesType.Sauce && insidesType != BemarInsidesType.Custom &&
                    !Game.Configurations.Sushi.SlicedProducts.IsProductValidForCutting(productID,
                        out var productData))
                {
                    return false;
                }
            }

            // An empty bemar accepts any product that passed the checks above, whatever its
            // weight.
            if (IsEmpty)
            {
                return true;
            }
            
            // A non-empty bemar only takes more of the same product id with the same insides type.
            if (productID != CurrentContainsID || CurrentInsidesType != insidesType)
            {
                return false;
            }
            // With overflow or waste allowed, only the current weight is compared, so a bemar at
            // 90 of 100 grams still accepts 50 more. Otherwise 90 + 50 exceeds 100 and the product
            // is refused.
            if (ProductVolumeOverflowEnabled || owner.AllowWasteResourcesToFill)
            {
                return CurrentGramsWeight <= CurrentContainsMaximumGramsWeight;
            }
            else
            {
                return CurrentGramsWeight + gramsWeight <= CurrentContainsMaximumGramsWeight;
            }
        }
    }
}
