/*
 * Serialized ladle state that pairs a fill mesh with the sauce weight it shows and the pizza size
 * it belongs to; the ladle looks states up by either value.
 */
using System;
using UnityEngine;

namespace Pizza.Decoration
{
    [Serializable]
    public class PizzaDecorationLadleStatesData
    {
        [SerializeField]
        GameObject fillMeshObject;

        [SerializeField]
        float volumeCapacity;

        [SerializeField]
        PizzaSize pizzaSize;

        public GameObject FillMeshObject
        {
            get => fillMeshObject;
            set => fillMeshObject = value;
        }
        public float VolumeCapacity => volumeCapacity;
        public PizzaSize PizzaSize => pizzaSize;
    }
}
