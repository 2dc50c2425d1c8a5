/*
 * Replaces an Image's material with a new outline-shader material and scales the image up. It
 * remembers the original material and scale by instance ID so that RemoveOutline can restore them.
 * The GameObject overloads act only when an Image component is present.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIOutlineController
{
    private Dictionary<int, UIOutlineCachedData> cachedData;
    private Shader outlineShader;

    public UIOutlineController()
    {
        outlineShader = Shader.Find("Custom/UIOutline");
        cachedData = new Dictionary<int, UIOutlineCachedData>();
    }

    public Material AddOutline(GameObject target, UIOutlineData data)
    {
        Image image = target.GetComponent<Image>();
        if (image != null)
        {
            return AddOutline(image, data);
        }

        return null;
    }

    public Material AddOutline(Image target, UIOutlineData data)
    {
        // Only the first capture per image is kept, so a second AddOutline still restores the
        // original. For example, scale 1 outlined twice at 1.1 becomes 1.21 and is restored to 1.
        UIOutlineCachedData cachedData = new UIOutlineCachedData(target.material, target.rectTransform.localScale);
        AddMaterialToCache(target.GetInstanceID(), cachedData);

        Material outlinedMaterial = new Material(outlineShader);
        outlinedMaterial.SetColor("_OutlineColor", data.OutlineColor);
        outlinedMaterial.SetFloat("_Scale", data.Scale);
        outlinedMaterial.SetFloat("_Thickness", data.Thickness);
        outlinedMaterial.SetFloat("_Blur", data.Blur);
        outlinedMaterial.SetFloat("_Intensity", data.Intensity);
        target.rectTransform.localScale *= data.Scale;

        return target.material = outlinedMaterial;
    }

    public void RemoveOutline(GameObject target)
    {
        Image image = target.GetComponent<Image>();
        if (image != null)
        {
            RemoveOutline(image);
        }
    }

    public void RemoveOutline(Image target)
    {
        // Expects an entry made by AddOutline. Without one, the default struct is applied, which
        // gives a null material and zero scale.
        UIOutlineCachedData data = GetDataFromCache(target.GetInstanceID());
        target.material = data.Material;
        target.rectTransform.localScale = data.Scale;
    }
    
    private void AddMaterialToCache(int id, UIOutlineCachedData data)
    {
        if (!cachedData.ContainsKey(id))
        {
            cachedData.Add(id, data);
        }
    }

    private UIOutlineCachedData GetDataFromCache(int id)
    {
        if (cachedData.ContainsKey(id))
        {
            return cachedData[id];
        }

        return new UIOutlineCachedData();
    }

}
