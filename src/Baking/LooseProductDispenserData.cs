/*
 * A serializable description of a loose product that dispensers can hold: names, ID, product type,
 * icon, material, particle settings, the dispensers it is allowed in, and how much one instance
 * counts for. GetQuantityPerInstance follows the same rule as LooseProductDecorationData. The
 * custom value applies when its flag is set; otherwise the ProductsManager group for this ID is
 * used, with 1 as the last fallback.
 */
using System;
using System.Collections.Generic;
using LanleTix;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class LooseProductDispenserData
    {
        [SerializeField]
        /// <summary>
        /// In game display name for the product. Should be used if locId is not filled yet.
        /// </summary>
        private string displayName;

        [SerializeField]
        /// <summary>
        /// LocalizationId name in locked packages
        /// </summary>
        private string locID;
        [SerializeField]
        private int id;

        [SerializeField]
        private LooseProductType looseProductType;

        [SerializeField]
        private List<LooseProductsDispenserType> allowedDispensers;

        [SerializeField]
        private Sprite iconSprite;

        [SerializeField]
        private bool useCustomQuantityPerInstance;

        [SerializeField]
        private float customQuantityPerInstance;

        /// <summary>
        /// Unlike LooseProductDecorationData, this field has no initializer, so it is 0 on a new
        /// instance until serialized data sets it.
        /// </summary>
        [SerializeField]
        private float intensityMultiplier;

        [SerializeField]
        /// <summary>
        /// Means this topping can be spawned only on surface of cake, being not even mixed with fillings, frosting or dough
        /// </summary>
        private bool trueLooseProduct;
        
        [SerializeField]
        private Material dispenserMaterial;
        
        [SerializeField]
        private bool playParticlesSpawningInstances;
        
        [SerializeField][EnumSubmenuDrawerProperty]
        private VFXType decorationSideParticleType;
        
        [SerializeField][EnumSubmenuDrawerProperty]
        private VFXType pantrySideParticleType;

        public string DisplayName => displayName; 
        /// <summary>
        /// Falls back to displayName when locID is null or empty. For example, an empty locID with
        /// a display name of "Sprinkles" gives "Sprinkles".
        /// </summary>
        public string LocID => string.IsNullOrEmpty(locID) ? displayName : locID;

        public int ID => id;

        public LooseProductType LooseProductType => looseProductType;

        public Sprite IconSprite => iconSprite;

        public Material ToppingDispenserMaterial => dispenserMaterial;
        
        public VFXType DecorationSideParticleType => decorationSideParticleType;
        public VFXType PantrySideParticleType => pantrySideParticleType;
        
        public bool PlayParticlesSpawningInstances => playParticlesSpawningInstances;
        public bool TrueLooseProduct => trueLooseProduct;

        /// <summary>
        /// A custom value of 0 is returned as 0 when the flag is set. The product group lookup runs
        /// only when the flag is off.
        /// </summary>
        public float GetQuantityPerInstance() {
            if (useCustomQuantityPerInstance) {
                return customQuantityPerInstance;
            }
            ProductGroup product = TemporalSingleton<ProductsManager>.Me.GetProductGroup(ID);
            return (product != null) ? product.stats.quantity : 1f;
        }

        /// <summary>
        /// An empty allowedDispensers list means no dispenser type is allowed.
        /// </summary>
        public bool IsAllowedForDispenser(LooseProductsDispenserType dispenserType)
        {
            return allowedDispensers.Contains(dispenserType);
        }
    }


}
