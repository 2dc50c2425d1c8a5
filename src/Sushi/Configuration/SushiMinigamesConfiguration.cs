/*
 * Exposes three minigame settings, each marked for initialization from
 * SushiMinigamesConfigurationNode. Two are input-sequence configs, for rolling in flour and
 * dipping in tempura, and one is a basic mix config for mixing tempura.
 */
using Sushi.Minigames;
using UnityEngine;

using Configuration;

namespace Sushi.Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiMinigamesConfigurationNode))]
    public class SushiMinigamesConfiguration
    {
        [PropertyInitialize]
        public InputSequenceMinigameConfig RollInFlourMinigameConfig { get; private set; }
        
        [PropertyInitialize]
        public InputSequenceMinigameConfig DipInTempuraMinigameConfig { get; private set; }
        
        [PropertyInitialize]
        public BasicMixMinigameConfig MixTempuraMinigameConfig { get; private set; }
    }
}
