/*
 * Holds the list of SaveTemplate entries on a configuration asset; the list starts empty for new
 * assets and is returned by reference.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SaveLoadConfigurationNode", menuName = "Configuration/Save Load Configuration")]
    public class SaveLoadConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] 
        private List<SaveTemplate> saveTemplates = new List<SaveTemplate>();

        public List<SaveTemplate> SaveTemplates => saveTemplates;
    }
}
