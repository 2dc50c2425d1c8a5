/*
 * A ScriptableObject asset describing one tutorial: its ID, header and description localization
 * keys, activation flags and a video clip. The two translation fields are read-only in the
 * inspector and are refreshed from Localization each time Unity validates the asset, so editors
 * can preview the localized text.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

namespace Baking
{
    [Serializable]
    [CreateAssetMenu(
        fileName = nameof(BakingTutorialConfigurationData),
        menuName = "CS/Baking/" + nameof(BakingTutorialConfigurationData),
        order = 49)]
    public class BakingTutorialConfigurationData : ScriptableObject
    {
        [SerializeField]
        private string id;

        [SerializeField]
        private string headerLocalizationKey;

        /// <summary>
        /// Nothing reads this field through a property. EditorUpdateTranslations is the only code
        /// that writes it.
        /// </summary>
        [SerializeField]
        [ReadOnly]
        private string headerTranslation;

        [SerializeField]
        private string descriptionLocalizationKey;

        [SerializeField]
        [ReadOnly]
        private string descriptionTranslation;

        [SerializeField]
        private bool isActiveInSandbox;

        [SerializeField]
        private bool isActiveAlways;

        [SerializeField]
        private bool isIncluded;

        [SerializeField]
        private VideoClip tutorialVideoClip;
        public string ID => id;
        public string HeaderLocalizationKey => headerLocalizationKey;
        public string DescriptionLocalizationKey => descriptionLocalizationKey;
        public bool IsActiveInSandbox => isActiveInSandbox;
        public bool IsActiveAlways => isActiveAlways;
        public bool IsIncluded => isIncluded;
        public VideoClip TutorialVideoClip => tutorialVideoClip;

        /// <summary>
        /// Overwrites both preview fields with the Localization.Get result for the current keys, so
        /// a changed key shows its new text.
        /// </summary>
        public void EditorUpdateTranslations()
        {
            headerTranslation = Localization.Get(HeaderLocalizationKey);
            descriptionTranslation = Localization.Get(DescriptionLocalizationKey);
        }

        /// <summary>
        /// Unity calls OnValidate in the editor when the asset loads or an inspector value changes.
        /// A subclass that overrides it must call the base method to keep the previews refreshed.
        /// </summary>
        protected virtual void OnValidate()
        {
            EditorUpdateTranslations();
        }
    }
}
