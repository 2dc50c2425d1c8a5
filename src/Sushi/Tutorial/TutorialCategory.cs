using System;
using UnityEngine;

namespace Sushi.Tutorial
{
    /// <summary>
    /// A group of tutorials in the phone's tutorial app; its name is a localization id.
    /// </summary>
    [Serializable]
    public class TutorialCategory
    {
        [SerializeField]
        private int id;
        [SerializeField]
        private string localizationId;

        public int Id => id;
        public string LocalizationId => localizationId;

        /// <summary>
        /// Localization id of the category with the given id; empty when no such category exists.
        /// </summary>
        public static string GetLocId(int categoryId)
        {
            if (Game.Configurations.Sushi.Tutorial.TryGetCategory(categoryId, out TutorialCategory category))
            {
                return category.LocalizationId;
            }
            return string.Empty;
        }
    }
}
