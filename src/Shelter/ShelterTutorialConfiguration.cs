/*
 * Holds the tutorial entry list and the mutant population unlock day. It looks up a tutorial entry
 * by its string id and logs an error when the id is missing.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using Shelter.Tutorial;
using UnityEngine;

namespace Shelter
{
    [PropertyInitializeDefaultType(typeof(ShelterTutorialConfigurationNode))]
    public class ShelterTutorialConfiguration
    {
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        public List<ShelterTutorialConfigurationData> TutorialDataCollection { get; set; }

        [PropertyInitialize]
        public int MutantPopulationUnlockDay { get; set; }

        public bool GetTutorialData(string popupID, out ShelterTutorialConfigurationData resultConfigurationData)
        {
            // Ids must match exactly, using ordinal string Equals, and the first match wins.
            resultConfigurationData = TutorialDataCollection.FirstOrDefault(data => data.TutorialID.Equals(popupID));
            if (resultConfigurationData == null)
                Debug.LogError("Could not find shelter tutorial element for ID " + popupID);

            // Returns false, with a null out value, after logging, so callers only need the bool
            // to detect a missing entry.
            return resultConfigurationData != null;
        }
    }
}
