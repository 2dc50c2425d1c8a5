/*
 * Serialized list of ladle fill states with lookups by pizza size or by weight. It inherits from
 * List but stores and searches its own serialized dataCollection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pizza.Decoration
{
    [Serializable]
    public class PizzaDecorationLadleSauceStatesCollection : List<PizzaDecorationLadleStatesData>
    {
        [SerializeField]
        private float maxVolumeCapacity;

        [SerializeField]
        private List<PizzaDecorationLadleStatesData> dataCollection;

        public float MaxVolumeCapacity => maxVolumeCapacity;
        public List<PizzaDecorationLadleStatesData> DataCollection => dataCollection;

        public GameObject GetFillMeshObjectByPizzaSize(PizzaSize pizzaSize)
        {
            return dataCollection.Find(value => value.PizzaSize == pizzaSize)?.FillMeshObject ?? null;
        }

        public GameObject GetFillMeshObjectByGramsWeight(float gramsWeight)
        {
            // Weights are matched with Mathf.Approximately, and a miss returns null.
            return dataCollection.Find(value => Mathf.Approximately(value.VolumeCapacity, gramsWeight))?.FillMeshObject ?? null;
        }

        public float GetGramsWeightByPizzaSize(PizzaSize pizzaSize)
        {
            // Returns -1 when no state has the given pizza size.
            return dataCollection.Find(value => value.PizzaSize == pizzaSize)?.VolumeCapacity ?? -1;
        }

        public void SetMaterial(Material material)
        {
            foreach (var item in DataCollection)
            {
                // Assigns the same material instance to every state's MeshRenderer.
                item.FillMeshObject.GetComponent<MeshRenderer>().material = material;
            }
        }
    }
}
