/*
 * Serializable row, set in the inspector, that ties one dough volume level to its mass, dough
 * radius and pizza size, with a read-only property for each field.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace Pizza
{
    [Serializable]
    public class PizzaDoughSizeData
    {
        [SerializeField] private int volumeLevel;
        [SerializeField] private float volumeLevelToMass;
        [SerializeField] private float volumeLevelToDoughRadius;
        [SerializeField] private PizzaSize volumeLevelToPizzaSize;

        public int VolumeLevel { get => volumeLevel; }
        public float VolumeLevelToMass { get => volumeLevelToMass; }
        public float VolumeLevelToDoughRadius { get => volumeLevelToDoughRadius; }
        public PizzaSize VolumeLevelToPizzaSize { get => volumeLevelToPizzaSize; }
    }
}
