/*
 * Holds serializable data for sliceable products. A definition holds a product ID and a list of
 * entries, one per type and size. Each entry holds displacement flags, flatness, a spawner bundle
 * name, a particle type and a maximum bemar weight. UpdateInspectorProperties on a definition
 * rebuilds its own hidden label and then each entry's label.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pizza
{
    [System.Serializable]
    public class SlicedProductDefinition
    {
        /// <summary>
        /// This hidden serialized label is written only by UpdateInspectorProperties.
        /// </summary>
        [SerializeField, HideInInspector]
        private string niceName;
        [SerializeField]
        private int productID;
        [SerializeField]
        private List<SlicedProductData> slicedProductData;

        public int ProductID => productID;
        public List<SlicedProductData> SlicedProductData => slicedProductData;

        public void UpdateInspectorProperties()
        {
            // For product 12 the label starts as "12 - " plus the localized product_12 text. Each
            // entry then appends a space followed by its type and size names with nothing between
            // them.
            niceName = string.Format("{0} - {1}", productID, Localization.Get($"product_{productID}"));

            foreach (var data in slicedProductData)
            {
                niceName += string.Format(" {0}{1}", data.ProductType, data.ProductSize);
                data.UpdateInspectorProperties();
            }
        }
    }

    [System.Serializable]
    public class SlicedProductData
    {
        [SerializeField, HideInInspector]
        protected string niceName;
        [SerializeField]
        protected BemarInsidesType productType;
        [SerializeField]
        protected BemarInsidesSize productSize;
        [SerializeField]
        protected int productID;
        [SerializeField]
        protected int bemarMaximumGramsWeight;
        [SerializeField]
        protected bool ignoreMeshDisplacement;
        [SerializeField]
        protected bool ignoreAffectOtherDisplacement;
        [SerializeField]
        protected float meshFlatness;
        [SerializeField]
        protected string spawnerAssetBundleName;
        [SerializeField, EnumSubmenuDrawerProperty, Header("[ Optional setup. Valid only for products for which particles are used in decoration process. ]")]
        protected VFXType decorationParticleType;

        public BemarInsidesType ProductType => productType;
        public BemarInsidesSize ProductSize => productSize;
        public bool IgnoreMeshDisplacement => ignoreMeshDisplacement;
        public bool IgnoreAffectOtherDisplacement => ignoreAffectOtherDisplacement;
        public float MeshFlatness => meshFlatness;
        public int ProductID => productID;
        public string SpawnerAssetBundleName => spawnerAssetBundleName;
        public VFXType DecorationParticleType => decorationParticleType;
        public int BemarMaximumGramsWeight => bemarMaximumGramsWeight;
        /// <summary>
        /// This value is not serialized; each read fetches the quantity of the product group for
        /// ProductID from the products manager.
        /// </summary>
        public float GramsWeight => LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(ProductID).stats.quantity;

        public void UpdateInspectorProperties()
        {
            // Puts ID, localized name, type, size and particle type into one readable label.
            niceName = string.Format("{0} - {1} - (Type: {2}, Size: {3}, VFX: {4})", productID, Localization.Get($"product_{productID}"), productType, productSize, decorationParticleType);
        }
    }
}
