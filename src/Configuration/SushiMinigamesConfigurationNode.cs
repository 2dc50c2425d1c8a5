/*
 * Asset that holds three minigame configs: two input-sequence configs, for rolling in flour and
 * dipping in tempura, and one basic mix config, for mixing tempura. All three properties are
 * private, so code outside this class cannot read the configs through them.
 */
using Sushi.Minigames;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiMinigamesConfigurationNode", menuName = "Configuration/Sushi/Sushi Minigames Configuration Node")]
    public class SushiMinigamesConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] private InputSequenceMinigameConfig rollInFlourMinigameConfig;
        [SerializeField] private InputSequenceMinigameConfig dipInTempuraMinigameConfig;
        [SerializeField] private BasicMixMinigameConfig mixTempuraMinigameConfig;

        private InputSequenceMinigameConfig RollInFlourMinigameConfig => rollInFlourMinigameConfig;
        private InputSequenceMinigameConfig DipInTempuraMinigameConfig => dipInTempuraMinigameConfig;
        private BasicMixMinigameConfig MixTempuraMinigameConfig => mixTempuraMinigameConfig;
    }
}
