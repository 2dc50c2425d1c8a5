/*
 * Serializable bemar tuning values exposed read-only. The defaults of 100 volume capacity and 4
 * drawer presets apply unless the serialized data overrides them.
 */
using System;
using UnityEngine;

namespace Pizza
{
    [Serializable]
    public class PizzaBemarsConstants
    {
        public float BemarsVolumeCapacity
        {
            get { return bemarsVolumeCapacity; }
        }

        public int BemarDrawerPresetCount
        {
            get { return bemarDrawerPresetCount; }
        }

        [SerializeField] private float bemarsVolumeCapacity = 100;
        [SerializeField] private int bemarDrawerPresetCount = 4;
    }
}
