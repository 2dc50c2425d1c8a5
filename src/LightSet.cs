/*
 * Serializable data for one lighting preset that LightSetManager applies: scene-wide render
 * settings plus per-light, per-layer and per-emissive entries.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.PostProcessing;


[System.Serializable]
public class SingleLightSet
{
    /// <summary>
    /// Applied to the light at the same index in LightSetManager.LightsToChange.
    /// </summary>
    public bool Active;
    public Color color;
    public float Intensity = 1;
}

[System.Serializable]
public class ChangeLayerCell
{
    public int LayerID; 
    /// <summary>
    /// Receives LayerID as its layer when the preset is applied.
    /// </summary>
    public GameObject ToSet; 
}


[System.Serializable]
public class ChangeEmmisiveCell
{
    public Renderer Renderer;
    [ColorUsage(false, true)]
    public Color TargetColor;
}

[System.Serializable]
public class LightSet
{
    public string Name;
    public Color Ambient;
    public Material Skybox;
    public bool fog;
    public PostProcessingProfile PostProcessToSet;
    public List<SingleLightSet> LightSets = new List<SingleLightSet>();
    public List<ChangeLayerCell> LayersSet = new List<ChangeLayerCell>();
    public List<ChangeEmmisiveCell> EmmisiveToChange = new List<ChangeEmmisiveCell>();
}
