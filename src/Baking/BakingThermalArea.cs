using UnityEngine;

namespace Baking
{
    /// <summary>
    /// Implementation that allows the generation of Temperature areas.
    /// </summary>
    public class BakingThermalArea : MonoBehaviour, IThermalArea
    {
        /// <summary>
        /// Degrees Celsius; this is the value a sensor compares to find the hottest area.
        /// </summary>
        [SerializeField]
        private float temperature;

        /// <summary>
        /// Returns the temperature
        /// </summary>
        public float Temperature
        {
            get => temperature;
            private set => temperature = value;
        }

        public void SetTemperature(float temperature)
        {
            Temperature = temperature;
        }
    }
}
