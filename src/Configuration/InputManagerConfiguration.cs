/*
 * Input settings object. Each PropertyInitialize member is filled from the member of the same name
 * on InputManagerConfigurationNode. These cover icon lists per device family, default and per-pad
 * input map text assets, an action maps asset, two pad GUIDs and custom icon actions.
 */
using Configuration;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(InputManagerConfigurationNode))]
    public class InputManagerConfiguration
    {
        [PropertyInitialize]
        public List<InputIcons> KeyboardAndMouseIcons { get; private set; }
        [PropertyInitialize]
        public List<InputIcons> XIcons { get; private set; }
        [PropertyInitialize]
        public List<InputIcons> PsIcons { get; private set; }

        [PropertyInitialize]
        public List<TextAsset> DefaultMouseMaps { get; private set; }
        [PropertyInitialize]
        public List<TextAsset> DefaultKeyboardMaps { get; private set; }
        [PropertyInitialize]
        public List<TextAsset> DefaultJoystickMaps { get; private set; }
        [PropertyInitialize]
        public ActionsMapsDictionary ActionMapsAsset { get; private set; }

        [PropertyInitialize]
        public List<TextAsset> XoneJoystickMaps { get; private set; }
        [PropertyInitialize]
        public List<TextAsset> DualshockJoystickMaps { get; private set; }
        /// <summary>
        /// Filled like the rest. A node without a member of this name only logs an error, and the
        /// string stays null.
        /// </summary>
        [PropertyInitialize]
        public string XOneJoystickGUID { get; private set; }
        [PropertyInitialize]
        public string DualShockJoystickGUID { get; private set; }

        [PropertyInitialize]
        public List<InputManagerConfigurationNode.CustomIconAction> CustomIconActions { get; private set; }        
    }
}
