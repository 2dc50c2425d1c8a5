/*
 * Stores a serialized list of NPC configuration entries, created empty for new assets;
 * NpcDataCollection returns that list itself, so changes made through it change the asset's data.
 */
using Shelter.Tutorial;

using System.Collections.Generic;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "ShelterNPCConfigurationNode", menuName = "Configuration/Shelter/NPC Node")]
    public class ShelterNPCConfigurationNode : ScriptableObjectConfigurationNode
    {
        public List<ShelterNPCConfigurationData> NpcDataCollection => npcDataCollection;

        [SerializeField]
        private List<ShelterNPCConfigurationData> npcDataCollection = new List<ShelterNPCConfigurationData>();
    }
}
