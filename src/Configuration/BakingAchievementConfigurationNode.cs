/*
 * Asset-menu configuration node that serializes a list of integer ids; FormsIds returns that same
 * list, so a caller that edits it changes the asset's data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingAchievementConfigurationNode",
    menuName = "Configuration/Baking/Achievement Configuration Node")]
    public class BakingAchievementConfigurationNode : ScriptableObjectConfigurationNode
    {
        public List<int>    FormsIds => formsIds;

        [SerializeField]
        private List<int>   formsIds = new List<int>();
    }
}
