/*
 * Serializable data for sliced sushi products. A definition groups sliced variants under one
 * product ID, and each variant adds a sushi station spawner bundle name, a hologram mesh and a
 * maki fill material to the pizza sliced data it extends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    [System.Serializable]
    public class SushiSlicedProductDefinition
    {
        [SerializeField, HideInInspector] private string niceName;
        [SerializeField] private int productID;
        [SerializeField] private List<SushiSlicedProductData> slicedProductData;
        public int ProductID => productID;
        public List<SushiSlicedProductData> SlicedProductData => slicedProductData;

        /// <summary>
        /// Rebuilds the hidden label from the ID, the localized product name and each variant's
        /// type and size, for example "12 - name A1 B2". It also refreshes each variant's own
        /// label.
        /// </summary>
        public void UpdateInspectorProperties()
        {
            niceName =
                $"{productID} - {Localization.Get($"product_{productID}")}";
            foreach (SushiSlicedProductData singleData in slicedProductData)
            {
                niceName += $" {singleData.ProductType}{singleData.ProductSize}";
                singleData.UpdateInspectorProperties();
            }
        }
    }


    [System.Serializable]
    public class SushiSlicedProductData : Pizza.SlicedProductData
    {
        [SerializeField] private string sushiStationSpawnerAssetBundleName;
        [SerializeField] private Mesh slicedProductHologram;

        // Material to assign for the maki roll fill
        [SerializeField] private Material makiRollFillMaterial;

        public string SushiStationSpawnerAssetBundleName => sushiStationSpawnerAssetBundleName;
        public Mesh SlicedProductHologram => slicedProductHologram;
        public Material MakiRollFillMaterial => makiRollFillMaterial;
    }
}
