/*
 * Holds one attachment's configuration entry through serialized fields: its tool type, the lower
 * and upper dough consistency bounds, and an ID, all exposed read-only.
 */
namespace Baking
{
    using System;
    using UnityEngine;

    [Serializable]
    public class KneadingMachineToolsDefinition
    {
        [SerializeField]
        private KneadingMachineToolsType toolType;
        public KneadingMachineToolsType ToolType => toolType;
        [SerializeField]
        private float lowerConsistencyCheck;
        public float LowerConsistencyCheck => lowerConsistencyCheck;
        [SerializeField]
        private float upperConsistencyCheck;
        public float UpperConsistencyCheck => upperConsistencyCheck;
        [SerializeField]
        private int id;
        public int ID => id;
    }
}
