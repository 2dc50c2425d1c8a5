/*
 * Holds the pizza generator settings: dough and pizza asset lists, per-dough material data, and
 * the shader color property names. All are marked for initialization with
 * PizzaGeneratorConfigurationNode as the default type. The material list carries the custom name
 * PizzaMaterials, which matches the node's property of that name, since the two property names
 * differ.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Pizza.Configuration
{
    [global::Configuration.PropertyInitializeDefaultType(typeof(PizzaGeneratorConfigurationNode))]

    public class PizzaGeneratorConfiguration
    {
        [global::Configuration.PropertyInitialize]
        public List<PizzaAssetDataCell> PizzaDoughAssets { get; private set; }

        [global::Configuration.PropertyInitialize]
        public List<PizzaAssetDataCell> PizzaAssets { get; private set; }

        [global::Configuration.PropertyInitialize(CustomPropertyName = "PizzaMaterials")]
        public List<PizzaMaterialDataCell> PizzaMaterialData { get; private set; }

        [global::Configuration.PropertyInitialize]
        public string ColorDoughShaderVariableName { get; private set; }

        [global::Configuration.PropertyInitialize]
        public string ColorPizzaShaderVariableName { get; private set; }
    }
}
