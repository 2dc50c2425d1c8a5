/*
 * Asset that holds a list of mixing sequence configs plus one more sequence stored separately as
 * the fallback. This class exposes both and does no selection between them.
 */
using Sushi.Configuration;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiMixingConfigurationNode", menuName = "Configuration/Sushi/Mixing Configuration Node")]
    public class SushiMixingConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] List<SushiMixSequenceConfigData> mixSequenceCollection;
        [SerializeField] SushiMixSequenceConfigData fallbackMixingSequence;

        public List<SushiMixSequenceConfigData> MixSequenceCollection => mixSequenceCollection;
        public SushiMixSequenceConfigData FallbackMixingSequence => fallbackMixingSequence;
    }
}
