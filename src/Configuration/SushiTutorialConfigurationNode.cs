/*
 * ScriptableObject configuration node, created from the Unity asset menu, that holds tutorial
 * categories, tutorial configurations, triggerable events and the default subtitle pivot and
 * position, all set in the inspector.
 */
using Sushi;
using Sushi.Tutorial;

using System.Collections.Generic;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiTutorialConfigurationNode", menuName = "Configuration/Sushi/Sushi Tutorial Configuration Node")]
    public class SushiTutorialConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        float defaultSubtitlePivot;

        [SerializeField]
        float defaultSubtitlePosition;

        [SerializeField]
        List<TutorialCategory> categories;

        [SerializeField]
        List<TutorialConfiguration> tutorials;

        [SerializeField]
        TriggerableEventBase[] triggers;

        /// <summary>
        /// Categories and Tutorials return the serialized lists themselves, so callers can modify
        /// them, while Triggers exposes the array only as a read-only list.
        /// </summary>
        public List<TutorialCategory> Categories => categories;
        public List<TutorialConfiguration> Tutorials => tutorials;
        public IReadOnlyList<TriggerableEventBase> Triggers => triggers;

        public float DefaultSubtitlePivot => defaultSubtitlePivot;
        public float DefaultSubtitlePosition => defaultSubtitlePosition;
    }
}
