/*
 * Stores an id string and a list of ObjectsTransformationConfigurationData entries on a
 * configuration asset; the list is returned by reference, and the menu path has no Configuration/
 * prefix.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(menuName = "ObjectsTransformationsConfigurationNode", fileName = "ObjectsTransformationsConfigurationNode.asset")]
    public class ObjectsTransformationsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private string id = null;

        [SerializeField]
        private List<ObjectsTransformationConfigurationData> transformationsCollection = null;

        public string ID => id;
        public List<ObjectsTransformationConfigurationData> TransformationsCollection => transformationsCollection;
    }
}
