/*
 * Holds the cooking ninja minigame settings, copied at initialization from the same-named member
 * of CookingNinjaConfigurationNode.
 */
using UnityEngine;

using Configuration;

namespace Configuration
{
    [ PropertyInitializeDefaultType ( typeof ( CookingNinjaConfigurationNode ) )]
    public class CookingNinjaConfiguration
    {
        [ PropertyInitialize ]
		public CookingNinjaConfigurationNode.CookingNinjaMinigameSettings MinigameSettings { get; private set; }
    }
}
