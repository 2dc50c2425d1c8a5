/*
 * Holds a read-only list of toast data cells for main messages, marked for property
 * initialization, with ShelterMainMessageToastsConfigurationNode as the default source type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(ShelterMainMessageToastsConfigurationNode))]
    public class ShelterMainMessageToastsConfiguration
    {
        [PropertyInitialize]
        public IReadOnlyList<ShelterMainMessageToastsConfigurationNode.ToastDataCell> ToastDataCells { get; private set; }
    }
}
