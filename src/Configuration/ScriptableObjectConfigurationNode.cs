/*
 * Common base that lets each configuration asset be used as an IConfigurationNode.
 */
using UnityEngine;

namespace Configuration
{
    public class  ScriptableObjectConfigurationNode : ScriptableObject, IConfigurationNode
    {
        
    }
}
