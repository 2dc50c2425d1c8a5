/*
 * Holds an inspector-edited list of content unlock entries as a configuration asset. The getter
 * hands out the serialized list itself, so callers read and modify the same instance.
 */
using System.Collections.Generic;

using UnityEngine;

using Baking;


namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingContentUnlockConfigurationNode", menuName = "Configuration/Baking/Baking Content Unlock Configuration Node")]
    public class BakingContentUnlockConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<ContentUnlockData> contentUnlockDataCollection;

        public List<ContentUnlockData> ContentUnlockDataCollection => contentUnlockDataCollection;

        /// <summary>
        /// List.Find returns the first entry whose type and ID both match, or the type's default
        /// value when none does; later duplicates are never reached.
        /// </summary>
        private ContentUnlockData FindContentUnlockData(ContentUnlockType unlockType, int id)
        {
            return contentUnlockDataCollection.Find(element => element.UnlockType == unlockType && element.UnlockID == id);
        }
    }
}
