/*
 * Configuration asset listing dough definitions, with an editor context-menu action that appends a
 * homemade template when no definition has ID -1.
 */
using Baking;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingDoughDefinitionsConfigurationNode", menuName = "Configuration/Baking/Dough Definitions")]
    class BakingDoughDefinitionsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<DoughDefinition> doughDefinitions;

        public List<DoughDefinition> DoughDefinitions => doughDefinitions;

        /// <summary>
        /// Editor-only context menu item on the asset; it runs the shared helper on this asset's
        /// serialized list.
        /// </summary>
        [ContextMenu("Add Homemade")]
        void AddHomemade()
        {
            EnsureHomeMadeExists(doughDefinitions);
        }

        public static void EnsureHomeMadeExists(List<DoughDefinition> definitions)
        {
            // Appends the template only when no definition has ID -1, so repeated calls add
            // nothing once such an entry exists; a null list throws here.
            if (!definitions.Any(def => def.ID == -1))
            {
                definitions.Add(DoughDefinition.HomeMadeTemplate());
            }
        }
    }
}
