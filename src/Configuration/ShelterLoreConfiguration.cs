/*
 * Groups lore settings: a read-only list of per-location lore data and three movie settings for
 * the intro, outro and cutscene, each marked for property initialization with
 * ShelterLoreConfigurationNode as the default source type.
 */
using Shelter.GUI;

using UnityEngine;
using System.Collections.Generic;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(ShelterLoreConfigurationNode))]
    public class ShelterLoreConfiguration
    {
        [PropertyInitialize]
        public IReadOnlyList<Shelter.LocationLoreConfigurationData> Locations { get; private set; }

        [PropertyInitialize]
        public MovieSettings IntroMovie { get; private set; }

        [PropertyInitialize]
        public MovieSettings OutroMovie { get; private set; }

        [PropertyInitialize]
        public MovieSettings CutsceneMovie { get; private set; }
    }
}
