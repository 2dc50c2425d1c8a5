/*
 * Plain serializable tempura state. Clone yields an independent copy because every field is a
 * value type.
 */
using System;

namespace Sushi
{
    [Serializable]
    public class SushiProductTempuraData
    {
        public bool hasFlour;
        public bool hasTempura;
        public bool hasCorrectTemperature;
        public bool isPerfect;
        public float oilDrainThermalFrying;
        public float oilDrainThermalDeepFrying;

        public SushiProductTempuraData Clone() => (SushiProductTempuraData)MemberwiseClone();
    }
}
