/*
 * Configuration asset with three inspector lists for loose products, render data, dispenser data
 * and decoration data, each exposed as the live list.
 */
using System.Collections.Generic;

using UnityEngine;

using Baking;


namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingLooseProductsConfigurationNode", menuName = "Configuration/Baking/Loose Products Configuration Node")]
    public class BakingLooseProductsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<LooseProductRenderData> looseProductRenderDataDataCollection;
        [SerializeField]
        private List<LooseProductDispenserData> looseProductDispenserDataDataCollection;
        [SerializeField]
        private List<LooseProductDecorationData> looseProductsDecorationDataCollection;

        public List<LooseProductRenderData> LooseProductRenderDataCollection => looseProductRenderDataDataCollection;
        public List<LooseProductDispenserData> LooseProductDispenserDataCollection => looseProductDispenserDataDataCollection;
        public List<LooseProductDecorationData> LooseProductsDecorationDataCollection => looseProductsDecorationDataCollection;

        /// <summary>
        /// Unity calls this in the editor on load or change; only render data entries refresh their
        /// display names, while dispenser and decoration entries are left as they are.
        /// </summary>
        protected virtual void OnValidate()
        {
            looseProductRenderDataDataCollection.ForEach(element => element.UpdateNiceName());
        }
    }
}
