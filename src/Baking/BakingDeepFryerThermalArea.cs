/*
 * Reports the configured deep-fryer temperature while the owning heater is both filled and on, and
 * 0 otherwise.
 */
using UnityEngine;

namespace Baking
{
    public class BakingDeepFryerThermalArea : MonoBehaviour, IThermalArea
    {
        [SerializeField] private FrierHeater ownerFrierHeater;
        
        public float Temperature
        {
            get
            {
                if (ownerFrierHeater.IsFilled == false || ownerFrierHeater.IsOn == false)
                    return 0.0f;

                return Game.Configurations.Baking.BakingDeepFryerTemperature;
            }
        }
    }
}
