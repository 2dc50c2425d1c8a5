/*
 * Serializable cake layer subclasses add a settable SerializedName. SerializedCake holds a list of
 * base CakeLayer items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class SerializedDoughCakeLayer : CakeDoughLayer, ISerializedCakeLayer
    {
        public string SerializedName { get; set; }
    }
    [Serializable]
    public class SerializedFillingCakeLayer : CakeFillingLayer, ISerializedCakeLayer
    {
        public string SerializedName { get; set; }
    }
    [Serializable]
    public class SerializedCake
    {
        /// <summary>
        /// Starts as an empty list, so a new instance never has a null Layers.
        /// </summary>
        public List<CakeLayer> Layers = new List<CakeLayer>();
    }
}
