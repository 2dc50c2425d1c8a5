/*
 * Asset-menu configuration node holding a serialized list of per-cake additional data, returned by
 * reference through CakesData, so edits reach the stored list.
 */
using System.Collections.Generic;
using Baking;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingCakesConfigurationNode",
    menuName = "Configuration/Baking/Cakes Configuration Node")]
    public class BakingCakesConfigurationNode : ScriptableObjectConfigurationNode
    {
        public List<CakeAdditionalData> CakesData => cakesData;

        [SerializeField]
        private List<CakeAdditionalData> cakesData = new List<CakeAdditionalData>();
    }
}
