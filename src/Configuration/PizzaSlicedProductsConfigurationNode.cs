/*
 * Editor asset holding two cutting volume point multipliers and the list of sliced product
 * definitions, all exposed read-only. In the editor outside play mode, OnValidate refreshes each
 * definition's inspector properties with the localization language temporarily switched to Polish.
 * A context menu command sorts the definitions by product id.
 */
namespace Configuration
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    /// <summary>
    /// Pizza sliced products configuration node class. (<see cref="Pizza.SlicedProductDefinition"/> template).
    /// </summary>
    [CreateAssetMenu(fileName = "PizzaSlicedProductsConfigurationNode", menuName = "Configuration/Pizza/Pizza Sliced Products Configuration Node")]
    public class PizzaSlicedProductsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private float cuttingVolumePointsTimeMultipler;
        [SerializeField]
        private float cuttingVolumePointsAlternativeModeMultipler;
        [SerializeField]
        private List<Pizza.SlicedProductDefinition> slicedProductsDefinition = new List<Pizza.SlicedProductDefinition>();

        public float CuttingVolumePointsTimeMultipler => this.cuttingVolumePointsTimeMultipler;
        public float CuttingVolumePointsAlternativeModeMultipler => this.cuttingVolumePointsAlternativeModeMultipler;
        public IReadOnlyList<Pizza.SlicedProductDefinition> SlicedProductsCollection => this.slicedProductsDefinition;

        /// <summary>
        /// Unity calls this when the asset is loaded or edited. The isPlaying check keeps the
        /// language switch out of play mode.
        /// </summary>
        protected virtual void OnValidate()
        {
            if(Application.isPlaying == false)
            {
                // The current language is kept so that it can be restored after every definition
                // has been refreshed.
                string langTemp = Localization.language;

                Localization.language = "Polish";

                this.slicedProductsDefinition.ForEach((element) =>
                {
                    element.UpdateInspectorProperties();
                });

                Localization.language = langTemp;
            }
        }

        [ContextMenu("Sort definitions by ID")]
        private void SortDefinitionsByID()
        {
            // List.Sort is not stable, so definitions with equal ProductID can end up in any order
            // relative to each other.
            this.slicedProductsDefinition.Sort(this.SlicedProductDefinitionComparer);
        }

        private int SlicedProductDefinitionComparer(Pizza.SlicedProductDefinition first, Pizza.SlicedProductDefinition second)
        {
            // Ascending by ProductID: ids 7 and 3 compare as positive, so 3 is placed first.
            return first.ProductID.CompareTo(second.ProductID);
        }
    }
}
