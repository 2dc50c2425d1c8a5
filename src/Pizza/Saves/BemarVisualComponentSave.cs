/*
 * Save entry for the visual component. It holds no data, and Set just returns itself.
 */
using System;
using UnityEngine;

namespace Pizza.Saves
{
    [Serializable]
    public class BemarVisualComponentSave : BemarComponentSave
    {
        public override BemarComponentSave Set(IBemarComponent component)
        {
            return this;
        }
    }
}
