/*
 * A serializable description of a loose-product decoration: an ID, a mesh and materials, intensity
 * and collision-radius multipliers that default to 1, a particle type, and the quantity one
 * instance counts for.
 */
using System;
using LanleTix;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class LooseProductDecorationData
    {
        [SerializeField]
        private string inspectorName;

        [SerializeField]
        private int id;

        [SerializeField]
        private bool useCustomQuantityPerInstance;

        [SerializeField]
        private float intensityMultiplier = 1.0f;

        [SerializeField] 
        private float meshCollisionCheckRadiusScale = 1.0f;

        [SerializeField]
        private float customQuantityPerInstance;

        [SerializeField]
        private Mesh decoartionMesh;

        [SerializeField]
        private Material decorationMaterial;

        [SerializeField]
        private Material decorationToolMaterial;

        [SerializeField][EnumSubmenuDrawerProperty]
        private VFXType decorationToolParticleType;
        
        public int ID => id;

        public Mesh ToppingMesh => decoartionMesh;

        public Material ToppingMaterial => decorationMaterial;

        public Material ToppingToolMaterial => decorationToolMaterial;
        
        public float IntensityMultiplier => intensityMultiplier;

        public float MeshCollisionCheckRadiusScale => meshCollisionCheckRadiusScale;

        public VFXType DecorationToolParticleType => decorationToolParticleType;
        /// <summary>
        /// Uses the custom quantity when the flag is set, whatever its value, including 0.
        /// Otherwise it takes the ProductsManager product group with the same ID and uses its
        /// stats.quantity. If no group exists, the result is 1.
        /// </summary>
        public float GetQuantityPerInstance()
        {
            if (useCustomQuantityPerInstance)
            {
                return customQuantityPerInstance;
            }
            ProductGroup product = TemporalSingleton<ProductsManager>.Me.GetProductGroup(ID);
            return (product != null) ? product.stats.quantity : 1f;
        }
    }
}
