/*
 * Menu background settings filled from same-named members of MenuBackgroundsConfigurationNode.
 * They cover whether the main background is the default one, button image sets for the default and
 * current event backgrounds and for pausing and resuming the animation, and background data for
 * default and events.
 */
using CS.GUI;
using Configuration;
using UnityEngine;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(MenuBackgroundsConfigurationNode))]
    public class MenuBackgroundsConfiguration
    {
        [PropertyInitialize]
        public bool MainBackgroundIsDefault { get; private set; }
        [PropertyInitialize]
        public ButtonStatesImagesSet DefaultBackgroundButtonSet { get; private set; }
        [PropertyInitialize]
        public ButtonStatesImagesSet CurrentEventBackgroundButtonSet { get; private set; }

        [PropertyInitialize]
        public ButtonStatesImagesSet PauseAnimationButtonSet { get; private set; }
        [PropertyInitialize]
        public ButtonStatesImagesSet ResumeAnimationButtonSet { get; private set; }

        [PropertyInitialize]
        public BackgroundData DefaultData { get; private set; }
        [PropertyInitialize]
        public BackgroundData EventsData { get; private set; }
    }
}
