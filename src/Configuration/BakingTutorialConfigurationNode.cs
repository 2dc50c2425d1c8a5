/*
 * Creates an asset holding the list of baking tutorial category entries, exposed through one
 * property.
 */
using System.Collections.Generic;
using Baking;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingTutorialConfigurationNode", menuName = "Configuration/Baking Tutorial Configuration Node")]
    public class BakingTutorialConfigurationNode : ScriptableObjectConfigurationNode
    {
        /// <summary>
        /// Returns the serialized list itself rather than a read-only view, so callers can add or
        /// remove entries on the asset.
        /// </summary>
        public List<BakingTutorialCategoryConfigurationData> BakingTutorialCategoryConfigurationDataCollection 
            => bakingTutorialCategoryConfigurationDataCollection;
    
        [SerializeField] 
        private List<BakingTutorialCategoryConfigurationData> bakingTutorialCategoryConfigurationDataCollection;
    }
}
