/*
 * Gathers input-related assets in one configuration object: icon lists for each device family,
 * text assets that hold default input maps, an actions map dictionary, two joystick GUID strings
 * and custom action-to-icon pairs. Everything is assigned in the Inspector and returned by
 * reference through read-only getters. The class contains no logic, so choosing between devices or
 * maps happens in whatever code reads it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(menuName = "Configuration/Input Manager Configuration Node", fileName = "InputManagerConfigurationNode.asset")]
    public class InputManagerConfigurationNode : ScriptableObjectConfigurationNode
    {
        /// <summary>
        /// Three icon lists, one for each device family named by its field; each list holds
        /// InputIcons entries.
        /// </summary>
        [Header("Input Icons")]
        [SerializeField]
        private List<InputIcons> keyboardAndMouseIcons = null;
        [SerializeField]
        private List<InputIcons> xIcons = null;
        [SerializeField]
        private List<InputIcons> psIcons = null;

        /// <summary>
        /// The maps are stored as TextAsset references; this class never reads their text.
        /// </summary>
        [Header("Default Input Maps")]
        [Tooltip("[v4] 13 files from Resources/Default Input Maps/")]
        [SerializeField]
        private List<TextAsset> defaultMouseMaps = null;
        [Tooltip("[v4] 28 files from Resources/Default Input Maps/")]
        [SerializeField]
        private List<TextAsset> defaultKeyboardMaps = null;
        [Tooltip("[v4] 14 files from Resources/Default Input Maps/")]
        [SerializeField]
        private List<TextAsset> defaultJoystickMaps = null;
        [SerializeField]
        private List<TextAsset> xoneJoystickMaps = null;
        [SerializeField]
        private List<TextAsset> dualshockJoystickMaps = null;

        [Header("Action Maps")]
        [SerializeField]
        private ActionsMapsDictionary actionMapsAsset = null;

        /// <summary>
        /// The GUIDs are kept as plain strings with no format check here.
        /// </summary>
        [Header("GUIDs")]
        [SerializeField]
        private string xOneJoystickGUID = null;
        [SerializeField]
        private string dualShockJoystickGUID = null;

        [SerializeField]
        private List<CustomIconAction> customIconActions = null;

        public List<InputIcons> KeyboardAndMouseIcons => keyboardAndMouseIcons;
        public List<InputIcons> XIcons => xIcons;
        public List<InputIcons> PsIcons => psIcons;
        public List<TextAsset> DefaultMouseMaps => defaultMouseMaps;
        public List<TextAsset> DefaultKeyboardMaps => defaultKeyboardMaps;
        public List<TextAsset> DefaultJoystickMaps => defaultJoystickMaps;
        public List<TextAsset> XoneJoystickMaps => xoneJoystickMaps;
        public List<TextAsset> DualshockJoystickMaps => dualshockJoystickMaps;
        public ActionsMapsDictionary ActionMapsAsset => actionMapsAsset;
        public string XOneJoystickGUID => xOneJoystickGUID;
        public string DualShockJoystickGUID => dualShockJoystickGUID;
        public List<CustomIconAction> CustomIconActions => customIconActions;

        /// <summary>
        /// Serializable pair of an action string and an icon string that the Inspector edits as one
        /// row of the list; only getters are exposed, so code cannot change an entry.
        /// </summary>
        [System.Serializable]
        public class CustomIconAction
        {
            [SerializeField]
            private string action;
            public string Action => action;

            [SerializeField]
            private string icon;
            public string Icon => icon;
        }
    }
}
