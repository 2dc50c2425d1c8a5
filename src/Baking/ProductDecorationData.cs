/*
 * Serializable product decoration entry holding an ID, an intensity multiplier and a hidden
 * display name. The name is refreshed from localization using the key "product_" followed by the
 * ID, so ID 12 gives "product_12".
 */
using System;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class ProductDecorationData
    {
        public float IntensityMultiplier
        {
            get
            {
                return this.intensityMultiplier;
            }
        }

        public int ID
        {
            get
            {
                return this._ID;
            }
        }

        public void UpdateNiceName()
        {
            this.niceName = Localization.Get("product_" + this.ID);
        }

        [SerializeField]
        [HideInInspector]
        private string niceName;

        [SerializeField]
        private int _ID;

        [SerializeField]
        private float intensityMultiplier;
    }
}
