/*
 * Serializable record of one topping on a holder: its product ID, its accumulated weight or
 * volume, and for physical toppings a local position, rotation and scale. JsonProperty on the
 * private setters lets Newtonsoft fill them when loading through the parameterless constructor.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Baking
{
    [System.Serializable]
    public class ToppingBase
    {
        [JsonProperty]
        public int ID { get; private set; }

        [JsonProperty]
        public float WeightVolume { get; private set; }

        [JsonProperty]
        public bool physical;

        [JsonProperty]
        public Vector3 physicalLocalPosition;

        [JsonProperty]
        public Vector3 physicalLocalRotation;

        [JsonProperty]
        public Vector3 physicalScale;

        public ToppingBase()
        {
        }

        public ToppingBase(int id, float weightVolume, bool physical, Vector3 localPosition, Vector3 localRotation, Vector3 scale)
        {
            this.ID = id;
            this.WeightVolume = weightVolume;
            this.physical = physical;
            physicalLocalPosition = localPosition;
            physicalLocalRotation = localRotation;
            physicalScale = scale;
        }

        public void AddWeightVolume(float extraWeightVolume)
        {
            // Adds to the existing amount; a negative value reduces it.
            WeightVolume += extraWeightVolume;
        }

        public ToppingBase Clone()
        {
            // MemberwiseClone gives an independent copy because every field is a value type.
            return (ToppingBase)MemberwiseClone();
        }
    }
}
