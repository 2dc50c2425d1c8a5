/*
 * Asset that maps solid product IDs to their sliced product IDs. A cell's weight is not stored; it
 * is looked up from the products manager each time it is read. Outside play mode, OnValidate
 * rebuilds each cell's hidden label under a temporary switch to Polish and then restores the
 * previous language. A context-menu command sorts the cells by solid product ID.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiSlicedProductsConfigurationNode", menuName = "Configuration/Sushi/Sushi Sliced Products Configuration Node")]
    public class SushiSlicedProductsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [Serializable]
        public class SushiSlicedProductDataCell
        {
            [SerializeField, HideInInspector] private string niceName;
            [SerializeField] private int solidProductID;
            [SerializeField] private int slicedProductID;

            /// <summary>
            /// Reads the singleton's Me instance and the stats of the product group for
            /// slicedProductID on every access, so it works only while that manager is available.
            /// </summary>
            public float GramsWeight => LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(slicedProductID).stats.quantity;

            public int SolidProductID => solidProductID;
            public int SlicedProductID => slicedProductID;

            public void UpdateInspectorProperties()
            {
                // The label uses the solid ID: for solidProductID 7 it is "7 - " plus the
                // localized text for "product_7".
                niceName = $"{solidProductID} - {Localization.Get($"product_{solidProductID}")}";
            }
        }

        [SerializeField]
        private List<SushiSlicedProductDataCell> slicedProductsDataCells = new List<SushiSlicedProductDataCell>();
        public IReadOnlyList<SushiSlicedProductDataCell> SlicedProductsDataCells => slicedProductsDataCells;

        protected virtual void OnValidate()
        {
            // Skipped in play mode, so the global language is never switched during play.
            if (Application.isPlaying == false)
            {
                // The editor's language is saved and put back once every label is built.
                string oldLanguage = Localization.language;
                Localization.language = "Polish";
                slicedProductsDataCells.ForEach(element => element.UpdateInspectorProperties());
                Localization.language = oldLanguage;
            }
        }

        [ContextMenu("Sort definitions by ID")]
        void SortDefinitionsByID()
        {
            // In-place List.Sort is not stable, so cells with the same solid ID may change order.
            slicedProductsDataCells.Sort(SlicedProductDefinitionComparer);
        }

        int SlicedProductDefinitionComparer(SushiSlicedProductDataCell first, SushiSlicedProductDataCell second)
        {
            // Ascending: comparing solid IDs 3 and 8 returns a negative number, so the cell with 3
            // comes first.
            return first.SolidProductID.CompareTo(second.SolidProductID);
        }
    }
}
