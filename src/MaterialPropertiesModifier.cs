/*
 * While enabled, overrides chosen float and texture properties on one referenced material and puts
 * the earlier values back when disabled. OnEnable reads each property's current value into that
 * entry's cache before writing the configured value, and OnDisable writes the cached values back.
 * Because the referenced Material itself is edited, every renderer sharing it sees the override.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MaterialPropertiesModifier : MonoBehaviour
{
    [SerializeField]
    private Material targetMaterial;
    private Material TargetMaterial => targetMaterial;

    [SerializeField]
    private List<FloatMaterialPropertyData> floatProperties;
    [SerializeField]
    private List<TextureMaterialPropertyData> textureProperties;

    private List<FloatMaterialPropertyData> FloatProperties => floatProperties;
    private List<TextureMaterialPropertyData> TextureProperties => textureProperties;

    protected virtual void OnEnable()
    {
        ApplyModifications();
    }

    protected virtual void OnDisable()
    {
        RevertModifications();
    }

    private void ApplyModifications()
    {
        if (TargetMaterial == null)
        {
            return;
        }

        foreach (FloatMaterialPropertyData floatProperty in FloatProperties)
        {
            // The cache must be filled before SetFloat, otherwise reverting would restore the
            // configured value instead of the previous one.
            floatProperty.CacheValue(TargetMaterial.GetFloat(floatProperty.PropertyName));
            TargetMaterial.SetFloat(floatProperty.PropertyName, floatProperty.PropertyValue);
        }

        foreach (TextureMaterialPropertyData textureProperty in TextureProperties)
        {
            textureProperty.CacheValue(TargetMaterial.GetTexture(textureProperty.PropertyName));
            TargetMaterial.SetTexture(textureProperty.PropertyName, textureProperty.PropertyValue);
        }
    }

    /// <summary>
    /// Depends on ApplyModifications having filled the caches; Unity runs OnEnable before any
    /// OnDisable, so they are set by then.
    /// </summary>
    private void RevertModifications()
    {
        if (TargetMaterial == null)
        {
            return;
        }

        foreach (FloatMaterialPropertyData floatProperty in FloatProperties)
        {
            TargetMaterial.SetFloat(floatProperty.PropertyName, floatProperty.CachedValue);
        }

        foreach (TextureMaterialPropertyData textureProperty in TextureProperties)
        {
            TargetMaterial.SetTexture(textureProperty.PropertyName, textureProperty.CachedValue);
        }
    }

    /// <summary>
    /// Pairs a shader property name with the value to apply and the value it replaced.
    /// </summary>
    [Serializable]
    private class MaterialPropertyData<T>
    {
        [SerializeField]
        private string propertyName;
        public string PropertyName => propertyName;

        [SerializeField]
        private T propertyValue;
        public T PropertyValue => propertyValue;
        
        /// <summary>
        /// Unity does not serialize auto-properties, so the cached value exists only at runtime and
        /// starts at the type's default.
        /// </summary>
        public T CachedValue { get; private set; }

        public void CacheValue(T value)
        {
            CachedValue = value;
        }
    }

    [Serializable]
    private class FloatMaterialPropertyData : MaterialPropertyData<float> {}
    
    [Serializable]
    private class TextureMaterialPropertyData : MaterialPropertyData<Texture> {}
}
