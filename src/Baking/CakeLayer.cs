/*
 * Base cake layer holding a volume, a hashtag map and a volume-changed event. Subclasses override
 * CreateSaveInstance so Save returns their own save type. CakeLayerSave.CreateLayerInstance works
 * the other way, building the matching layer type before Load is called on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class CakeLayer : IBakingHashtagOwner
    {
        public float MillilitersVolume { get; protected set; }

        protected Dictionary<string, float> HashTags;

        public event Action VolumeChanged;

        public virtual CakeLayerSave Save()
        {
            CakeLayerSave saveInstance = CreateSaveInstance();
            saveInstance.millilitersVolume = MillilitersVolume;
            // The hashtag dictionary is shared by reference with the save, not copied.
            saveInstance.hashtags = HashTags;
            return saveInstance;
        }

        public virtual void RecalculateHashtags() 
        {
            // The base layer has no ingredients, so recalculating resets it to an empty map.
            HashTags = new Dictionary<string, float>();
        }

        public virtual void Load(CakeLayerSave cakeLayerSave)
        {
            MillilitersVolume = cakeLayerSave.millilitersVolume;
            HashTags = cakeLayerSave.hashtags;
        }

        protected virtual CakeLayerSave CreateSaveInstance()
        {
            return new CakeLayerSave();
        }

        public Dictionary<string, float> GetHashtags()
        {
            return HashTags;
        }

        protected void OnVolumeChanged()
        {
            VolumeChanged?.Invoke();
        }
    }

    [Serializable]
    public class CakeLayerSave
    {
        public float millilitersVolume;
        public Dictionary<string, float> hashtags;

        public virtual CakeLayer CreateLayerInstance() 
        {
            return new CakeLayer();
        }
    }
}
