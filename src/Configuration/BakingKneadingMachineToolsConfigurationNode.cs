/*
 * Configuration asset holding the inspector-edited list of kneading machine tool definitions; the
 * getter shares the serialized list itself, and the field has no default.
 */
using System.Collections.Generic;

using UnityEngine;

using Baking;


namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingKneadingMachineToolsConfigurationNode", menuName = "Configuration/Baking/Kneading Machine Tools Configuration Node")]
    public class BakingKneadingMachineToolsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<KneadingMachineToolsDefinition> kneadingMachineToolsDefinition;

        public List<KneadingMachineToolsDefinition> KneadingMachineToolsDefinition => kneadingMachineToolsDefinition;
    }
}
