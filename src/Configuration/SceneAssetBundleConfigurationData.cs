/*
 * Serializable pair of a scene name and the asset bundle names it needs, exposed through getters
 * only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [System.Serializable]
    public class SceneAssetBundleConfigurationData
    {
        public string SceneName
        {
            get
            {
                return sceneName;
            }
        }
        public List<string> RequiredAssetBundleNames
        {
            get { return requiredAssetBundleNames; }
        }


        /// <summary>
        /// Both fields are set only through serialization; nothing here assigns them.
        /// </summary>
        [SerializeField]
        private string sceneName;
        [SerializeField]
        private List<string> requiredAssetBundleNames;
    }
}
