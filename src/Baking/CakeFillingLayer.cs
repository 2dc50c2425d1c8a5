/*
 * Defines a layer that only keeps a running volume with no ingredients, plus a save type that
 * recreates an empty filling layer.
 */
using System;
using UnityEngine;

namespace Baking
{
    public class CakeFillingLayer : CakeLayer
    {
        public void AddMillilitersVolume(float millilitersVolume)
        {
            MillilitersVolume += millilitersVolume;
            OnVolumeChanged();
        }
    }

    [Serializable]
    public class CakeFillingLayerSave : CakeLayerSave
    {
        public override CakeLayer CreateLayerInstance()
        {
            return new CakeFillingLayer();
        }
    }
}
