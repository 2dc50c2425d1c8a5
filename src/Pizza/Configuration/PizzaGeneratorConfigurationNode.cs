/*
 * Defines the editor-created ScriptableObject asset that stores pizza generator data, together
 * with the serializable cells it lists. The node exposes its serialized fields through read-only
 * properties whose names match those of PizzaGeneratorConfiguration. The cells link dough types
 * and volumes to an asset ID and bundle type. They also link a dough type to its dough material
 * and to pizza materials chosen per volume.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pizza.Configuration
{
    [CreateAssetMenu(fileName = "PizzaGeneratorConfigurationNode", menuName = "Configuration/Pizza/Pizza Generator Configuration Node")]
    public class PizzaGeneratorConfigurationNode : global::Configuration.ScriptableObjectConfigurationNode
    {

        [SerializeField]
        private List<PizzaAssetDataCell> pizzaDoughAssets = null;
        public List<PizzaAssetDataCell> PizzaDoughAssets => pizzaDoughAssets;

        [SerializeField]
        private List<PizzaAssetDataCell> pizzaAssets = null;
        public List<PizzaAssetDataCell> PizzaAssets => pizzaAssets;

        [SerializeField]
        private List<PizzaMaterialDataCell> pizzaMaterials = new List<PizzaMaterialDataCell>();
        public List<PizzaMaterialDataCell> PizzaMaterials => this.pizzaMaterials;

        [SerializeField]
        private string colorDoughShaderVariableName = "_Color";
        public string ColorDoughShaderVariableName => this.colorDoughShaderVariableName;

        [SerializeField]
        private string colorPizzaShaderVariableName = "_Color";
        public string ColorPizzaShaderVariableName => this.colorPizzaShaderVariableName;
    }

    [System.Serializable]
    public class PizzaAssetDataCell
    {
        /// <summary>
        /// One cell can match several dough types and several volumes, since both are lists.
        /// </summary>
        public List<string> DoughType;
        public List<int> Volume;
        public int ID;
        public AssetBundleType AssetBundleType;
    }

    [System.Serializable]
    public class PizzaMaterialDataCell
    {
        public string DoughType;
        public bool IsChangeColorBlocked = false;
        public string DoughMaterialName;
        public AssetBundleType DoughMaterialAssetBundleType;
        /// <summary>
        /// Pizza materials for this dough type, one entry for each volume.
        /// </summary>
        public List<PizzaMaterialAssetDataCell> PizzaMaterials;
    }

    [System.Serializable]
    public class PizzaMaterialAssetDataCell
    {
        /// <summary>
        /// Volume this pizza material applies to within its parent dough type.
        /// </summary>
        public int volume;
        public string PizzaMaterialName;
        public AssetBundleType PizzaMaterialAssetBundleType;
    }
}
