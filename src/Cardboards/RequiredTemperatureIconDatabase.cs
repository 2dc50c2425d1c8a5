/*
 * Serializable records pairing a sprite with an integer key: one by id, one by temperature.
 */
using System;
using UnityEngine;

namespace Cardboards
{
    [System.Serializable]
    public class ProductIconRecord
    {
        public Sprite PreferenceIcon;
        public int id;
    }

    [Serializable]
    public class RequiredTemperatureIconRecord
    {
        public int Temperature;
        public Sprite sprite;
    }
}
