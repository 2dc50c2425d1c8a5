/*
 * Serializable snapshot of a BemarContainsComponent's contents: its ID, weight, insides type and
 * sauce stats.
 */
using System;
using UnityEngine;

namespace Pizza.Saves
{
    [Serializable]
    public class BemarContainsComponentSave : BemarComponentSave
    {
        /// <summary>
        /// Int32.MinValue and BemarInsidesType.None are the values that remain when nothing has
        /// been copied.
        /// </summary>
        public int ContainsID = Int32.MinValue;
        public float ContainsVolume;
        public BemarInsidesType ContainsType = BemarInsidesType.None;
        public PizzaSauceStats PizzaSauceStats;

        public override BemarComponentSave Set(IBemarComponent component)
        {
            // A component of another type leaves all fields unchanged. This instance is returned
            // in either case.
            if (component is BemarContainsComponent bemarContainsComponent)
            {
                ContainsID = bemarContainsComponent.CurrentContainsID;
                // ContainsVolume stores the component's CurrentGramsWeight.
                ContainsVolume = bemarContainsComponent.CurrentGramsWeight;
                ContainsType = bemarContainsComponent.CurrentInsidesType;
                PizzaSauceStats = bemarContainsComponent.PizzaSauceStats;
            }
            return this;
        }
    }
}
