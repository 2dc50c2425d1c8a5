/*
 * Holds the tutorial entries and the day on which mutant population unlocks; the day defaults to 3
 * for newly created assets.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "ShelterTutorialConfigurationNode", menuName = "Configuration/Shelter/Tutorial Node")]
    public class ShelterTutorialConfigurationNode : ScriptableObjectConfigurationNode
    {
        public List<Shelter.Tutorial.ShelterTutorialConfigurationData> TutorialDataCollection => tutorialDataCollection;

        public int MutantPopulationUnlockDay => mutantPopulationUnlockDay;

        [SerializeField]
        private int mutantPopulationUnlockDay = 3;

        [SerializeField]
        private List<Shelter.Tutorial.ShelterTutorialConfigurationData> tutorialDataCollection = new List<Shelter.Tutorial.ShelterTutorialConfigurationData>();

        /// <summary>
        /// Unity calls OnValidate in the editor when the asset loads or a value changes, so
        /// UpdateName runs on every entry each time.
        /// </summary>
        private void OnValidate()
        {
            tutorialDataCollection.ForEach(data => data.UpdateName());
        }
    }
}
