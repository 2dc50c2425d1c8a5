/*
 * A serializable tutorial category: an ID, a name localization key and the tutorial assets it
 * groups, all exposed through read-only properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class BakingTutorialCategoryConfigurationData
    {
        [SerializeField]
        private string id;

        [SerializeField]
        private string nameLocalizationKey;

        [SerializeField]
        private List<BakingTutorialConfigurationData> bakingTutorialConfigurationDataCollection;

        public string ID => id;
        public string NameLocalizationKey => nameLocalizationKey;
        /// <summary>
        /// Returns the serialized list itself, so changes made by callers alter the category.
        /// </summary>
        public List<BakingTutorialConfigurationData> BakingTutorialConfigurationDataCollection => bakingTutorialConfigurationDataCollection;
    }
}
