/*
 * Keeps a list of loose product render data and refreshes each entry's nice name whenever Unity
 * validates the asset in the editor.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiLooseProductsConfigurationNode",
        menuName = "Configuration/Sushi/Loose Products Configuration Node")]
    public class SushiLooseProductsConfigurationNode : ScriptableObjectConfigurationNode
    {
        /// <summary>
        /// Unity stores serialized data under the field name, so renaming
        /// looseProductRenderDataDataCollection would drop existing values unless the old name is
        /// mapped to the new one.
        /// </summary>
        [SerializeField]
        private List<Baking.LooseProductRenderData> looseProductRenderDataDataCollection;
        public List<Baking.LooseProductRenderData> LooseProductRenderDataCollection => looseProductRenderDataDataCollection;

        /// <summary>
        /// Protected and virtual, so a subclass can override it; an override that skips this base
        /// call stops the name refresh.
        /// </summary>
        protected virtual void OnValidate()
        {
            looseProductRenderDataDataCollection.ForEach(element => element.UpdateNiceName());
        }
    }
}
