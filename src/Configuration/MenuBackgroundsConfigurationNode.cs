/*
 * Defines the menu backgrounds configuration asset and two serializable data holders. The node
 * keeps default and event BackgroundData, four button sprite sets and a boolean flag, all edited
 * in the Inspector and read through getters. ButtonStatesImagesSet bundles one sprite for each
 * button state, and EventData wraps a single such set.
 */
using System;
using CS.GUI;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "MenuBackgroundsConfigurationNode", menuName = "Configuration/Menu Backgrounds Configuration")]
    public class MenuBackgroundsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] 
        private BackgroundData defaultBackgroundData = null;

        [SerializeField] 
        private BackgroundData eventBackgroundData = null;

        [SerializeField] 
        private ButtonStatesImagesSet defaultBackgroundButtonSet = null;

        [SerializeField] 
        private ButtonStatesImagesSet currentEventBackgroundButtonSet = null;

        [SerializeField] 
        private ButtonStatesImagesSet pauseAnimationButtonSet = null;

        [SerializeField] 
        private ButtonStatesImagesSet resumeAnimationButtonSet = null;

        /// <summary>
        /// The getter names differ from the field names: DefaultData reads defaultBackgroundData
        /// and EventsData reads eventBackgroundData.
        /// </summary>
        public BackgroundData DefaultData => defaultBackgroundData;

        public BackgroundData EventsData => eventBackgroundData;

        public ButtonStatesImagesSet DefaultBackgroundButtonSet => defaultBackgroundButtonSet;

        public ButtonStatesImagesSet CurrentEventBackgroundButtonSet => currentEventBackgroundButtonSet;

        public ButtonStatesImagesSet PauseAnimationButtonSet => pauseAnimationButtonSet;

        public ButtonStatesImagesSet ResumeAnimationButtonSet => resumeAnimationButtonSet;

        public bool MainBackgroundIsDefault => mainBackgroundIsDefault;

        /// <summary>
        /// Declared after its getter, so the Inspector lists it last; true is the starting value
        /// for new assets only.
        /// </summary>
        [SerializeField] 
        private bool mainBackgroundIsDefault = true;
    }

    /// <summary>
    /// Wraps a single button sprite set behind a read-only getter.
    /// </summary>
    [Serializable]
    public class EventData
    {
        [SerializeField] 
        private ButtonStatesImagesSet backgroundButtonSet = null;

        public ButtonStatesImagesSet BackgroundButtonSet => backgroundButtonSet;
    }

    /// <summary>
    /// Each sprite starts null, so any state left unassigned in the Inspector reads back as null.
    /// </summary>
    [Serializable]
    public class ButtonStatesImagesSet
    {
        [SerializeField] 
        private Sprite normalSprite = null;

        [SerializeField] 
        private Sprite highlightedSprite = null;

        [SerializeField] 
        private Sprite pressedSprite = null;

        [SerializeField] 
        private Sprite disabledSprite = null;

        public Sprite NormalSprite => normalSprite;

        public Sprite HighlightedSprite => highlightedSprite;

        public Sprite PressedSprite => pressedSprite;

        public Sprite DisabledSprite => disabledSprite;
    }
}
