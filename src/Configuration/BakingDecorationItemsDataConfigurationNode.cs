/*
 * Configuration asset holding two inspector-edited lists, decoration items and per-product
 * decoration data. Both start empty rather than null on a fresh asset, and the getters return the
 * live lists.
 */
using System.Collections.Generic;

using UnityEngine;

using Baking;


namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingDecorationItemsDataConfigurationNode", menuName = "Configuration/Baking/Decoration Items Data Node")]
    public class BakingDecorationItemsDataConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<DecorationItemData> decorationItemsDataCollection = new List<DecorationItemData>();

        [SerializeField]
        private List<ProductDecorationData> productDecorationDataCollection = new List<ProductDecorationData>();

        public List<DecorationItemData> DecorationItemsDataCollection => decorationItemsDataCollection;

        public List<ProductDecorationData> ProductDecorationDataCollection => productDecorationDataCollection;

        /// <summary>
        /// Unity calls OnValidate in the editor when the asset loads or a value changes, so every
        /// product decoration entry recomputes its display name then.
        /// </summary>
        protected virtual void OnValidate()
        {
            ProductDecorationDataCollection.ForEach(element => element.UpdateNiceName());
        }
    }
}
