/*
 * Asset that holds the list of maki cut settings and a projector asset reference. Its OnValidate
 * passes validation down to each MakiCutInfo so that every entry's cut count is clamped to at
 * least two.
 */
using AssetBundles;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiMakiCutConfigurationNode", menuName = "Configuration/Sushi/Sushi Maki Cut Configuration Node")]
    public class SushiMakiCutConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] List<MakiCutInfo> makiCutConfigurations;
        [SerializeField] AssetBundleAssetReference makiCutProjectorAssetRef;
        
        public List<MakiCutInfo> MakiCutConfigurations => makiCutConfigurations;
        public AssetBundleAssetReference MakiCutProjectorAssetRef => makiCutProjectorAssetRef;

        private void OnValidate() {
            // Each entry validates itself, because MakiCutInfo is a plain serializable class and
            // does not get OnValidate from Unity.
            foreach (MakiCutInfo info in makiCutConfigurations) {
                info.OnValidate();
            }
        }
    }
}
