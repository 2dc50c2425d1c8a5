/*
 * Holds one GameObject reference, exposed as TrailRenderer, on a configuration asset that is
 * assigned in the Inspector.
 */
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "VisualEffectsExtendedConfigurationNode", menuName = "Configuration/Visual Effects Extended Configuration Node")]
    public class VisualEffectsExtendedConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private GameObject trailRenderer = null;
        public GameObject TrailRenderer => trailRenderer;
    }
}
