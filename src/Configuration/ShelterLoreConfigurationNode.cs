/*
 * Editor asset holding per-location lore data and the settings for three movies: intro, outro and
 * cutscene. All are exposed read-only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    using Shelter;
    using Shelter.GUI;

    [CreateAssetMenu(fileName = "LoreConfigurationNode", menuName = "Configuration/Shelter/Lore Configuration Node")]
    public class ShelterLoreConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] private List<LocationLoreConfigurationData> locations;
        [SerializeField] private MovieSettings introMovie;
        [SerializeField] private MovieSettings outroMovie;
        [SerializeField] private MovieSettings cutsceneMovie;

        public IReadOnlyList<LocationLoreConfigurationData> Locations => locations;
        public MovieSettings IntroMovie => introMovie;
        public MovieSettings OutroMovie => outroMovie;
        public MovieSettings CutsceneMovie => cutsceneMovie;
    }
}
