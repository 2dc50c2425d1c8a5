/*
 * Holds the NPC data list, filled by the list-aggregating initializer, and looks up an NPC by id.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using Shelter.Tutorial;
using UnityEngine;

namespace Shelter
{
    [PropertyInitializeDefaultType(typeof(ShelterNPCConfigurationNode))]
    public class ShelterNPCConfiguration
    {
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        public List<ShelterNPCConfigurationData> NpcDataCollection { get; set; }

        public bool GetNPCData(int id, out ShelterNPCConfigurationData resultConfigurationData)
        {
            // Takes the first entry with the matching Id. The out value is null and the method
            // returns false when none exists.
            resultConfigurationData = NpcDataCollection.FirstOrDefault(data => data.Id == id);
            return resultConfigurationData != null;
        }
    }
}
