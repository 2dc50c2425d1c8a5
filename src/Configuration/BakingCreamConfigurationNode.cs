/*
 * Configuration asset that stores one whipped-cream data definition assigned in the inspector and
 * returns it through a getter, with no logic of its own.
 */
using UnityEngine;

using Baking;


namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingCreamConfigurationNode", menuName = "Configuration/Baking/Cream Configuration Node")]
    public class BakingCreamConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private BakingWhippedCreamsDataDefinition bakingWhippedCreamsData;

        public BakingWhippedCreamsDataDefinition BakingWhippedCreamsData => bakingWhippedCreamsData;
    }
}
