/*
 * Configuration asset keeping two inspector lists of form definitions, container and dummy,
 * refreshing their display names in the editor and offering them combined.
 */
using Baking;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingFormDefinitionConfigurationNode", menuName = "Configuration/Baking/Forms Definitions")]
    public class BakingFormDefinitionConfigurationNode : ScriptableObjectConfigurationNode
    {

        [SerializeField]
        private List<FormDefinition> conainerFormDefinitions = new List<FormDefinition>();

        [SerializeField]
        private List<FormDefinition> dummyFormDefinitions = new List<FormDefinition>();

        /// <summary>
        /// Union builds a new list on every read, container forms first, and drops duplicates by
        /// Equals, so editing the result never changes either serialized list.
        /// </summary>
        public List<FormDefinition> FormDefinitions => conainerFormDefinitions.Union(dummyFormDefinitions).ToList();

        protected virtual void OnValidate()
        {
            conainerFormDefinitions.ForEach(element => element.UpdateNiceName());
            dummyFormDefinitions.ForEach(element => element.UpdateNiceName());
        }
    }
}
