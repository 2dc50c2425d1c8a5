/*
 * Stores named lighting presets and applies one on request. Applying a preset covers ambient
 * light, skybox, fog, object layers, the post-processing profile, lights and emissive colors, and
 * then starts decoration baking with the caller's callback. The manager registers with the kitchen
 * object container and the save system in Awake and unregisters in OnDestroy. Saving keeps only
 * the chosen preset's name; on load, AfterLoad finds a manager in the scene and applies that
 * preset again.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.PostProcessing;

public class LightSetManager : MonoBehaviour, ISaveable
{
    [Header("MainSets")]
    
    public List<LightSet> LightSets = new List<LightSet>();
    
    
    [Header("References")]
    
    public KitchenSceneSetter kitchenSceneSetter;
    public List<Light> LightsToChange = new List<Light>();

    public PostProcessingBehaviour MainPostProcess;

    private LightSet currentLightSet;


    public bool SaveInDefaultSave => true;
    public int SavePriority => 309;

    private void Awake()
    {
        KitchenServices kitchenServices = Game.KitchenServices;
        kitchenServices?.ObjectContainer?.RegisterObject(this);
        Game.SaveLoadManager.RegisterToSave(this);
    }

    private void OnDestroy()
    {
        KitchenServices kitchenServices = Game.KitchenServices;
        kitchenServices?.ObjectContainer?.UnRegisterObject(this);
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    public void ChangeSet(string name, Action onFinished = null)
    {
        currentLightSet = GetCurrentLightSet(name);

        RenderSettings.ambientLight = currentLightSet.Ambient;
        RenderSettings.skybox = currentLightSet.Skybox;
        RenderSettings.fog = currentLightSet.fog;

        SetLayers(currentLightSet);

        MainPostProcess.profile = currentLightSet.PostProcessToSet;
        SetLights(currentLightSet);
        SetEmmissives(currentLightSet);
        kitchenSceneSetter.StartBakingDecoration(onFinished);
    }

    public void ChangeAmbientLight(string name)
    {
        // Sets only the ambient color but still records the preset as current, so a later save
        // stores this name even though lights and skybox were not changed.
        currentLightSet = GetCurrentLightSet(name);
        RenderSettings.ambientLight = currentLightSet.Ambient;
    }

    private LightSet GetCurrentLightSet(string name)
    {
        if (LightSets == null || !LightSets.Any())
        {
            return null;
        }
        
        // Unknown names fall back to the first preset: with presets Day and Night, asking for Dusk
        // returns Day; with duplicate names the first match wins.
        return LightSets.FirstOrDefault(x => x.Name == name) ?? LightSets.First();        
    }
    
    #region Set Animations

    private void SetLayers(LightSet lightSet)
    {
        for (var i = 0; i < lightSet.LayersSet.Count; i++)
        {
            // Each entry is guarded on its own, so one failing layer change is logged and the
            // remaining entries still apply.
            try
            {
                ChangeLayerCell change = lightSet.LayersSet[i];
                change.ToSet.layer = change.LayerID;
            }
            catch
            {
                Debug.LogError("Problem with reverting layer in LightSetManager");
            }
        }
    }

    private void SetLights(LightSet lightSet)
    {
        // The preset's entry count drives the loop, pairing entry i with LightsToChange[i]; lights
        // that are null or destroyed are skipped.
        for (var i = 0; i < lightSet.LightSets.Count; i++)
        {
            SingleLightSet setLightSet = lightSet.LightSets[i];
            Light light = LightsToChange[i];
            if (light != null)
            {
                light.gameObject.SetActive(setLightSet.Active);
                light.color = setLightSet.color;
                light.intensity = setLightSet.Intensity;  
            }
        }
    }

    private void SetEmmissives(LightSet lightSet)
    {
        foreach (var emmisiveCell in lightSet.EmmisiveToChange)
        {
            if (emmisiveCell != null)
            {
                // Renderer.material gives this renderer its own material instance, so the color
                // change does not reach other renderers that share the material.
                emmisiveCell.Renderer?.material.SetColor("_EmissionColor", emmisiveCell.TargetColor);
            }
        }
    }
    
    #endregion
    
    #region Additional Inspector Methods

    [ContextMenu("Reset to day")]
    public void ResetToDay()
    {
        ChangeAmbientLight("Day");
    }

    [ContextMenu("Add Current Set")]
    public void SaveCurrentSet()
    {
        // Captures ambient, skybox and each light's active state, color and intensity in
        // LightsToChange order, matching the index pairing in SetLights; name, fog, layers,
        // emissives and post profile stay at defaults.
        LightSet newLightSet = new LightSet();
        newLightSet.LightSets = new List<SingleLightSet>();
        newLightSet.Ambient = RenderSettings.ambientLight;
        newLightSet.Skybox = RenderSettings.skybox;
        for (int i = 0; i < LightsToChange.Count; i++)
        {
            SingleLightSet singleLightSet = new SingleLightSet();
            singleLightSet.Active = LightsToChange[i].gameObject.activeSelf;
            singleLightSet.color = LightsToChange[i].color;
            singleLightSet.Intensity = LightsToChange[i].intensity;
            newLightSet.LightSets.Add(singleLightSet);
        }
        
        LightSets.Add(newLightSet);
    }

    #endregion

    #region ISaveable interface
    
    public ISavePack SaveYourself()
    {
        LightSetManagerSave save = new LightSetManagerSave();
        // If no preset has been applied yet, the first preset's name is saved.
        save.DayTimeName = (currentLightSet == null ? LightSets[0].Name : currentLightSet.Name);

        return save; 
    }

    public class LightSetManagerSave : ISavePack
    {
        public string DayTimeName;

        public void AfterLoad()
        {
            // Applies the preset to the first manager found in the scene, with no completion
            // callback.
            LightSetManager lightSetManager = FindObjectOfType<LightSetManager>();
            lightSetManager?.ChangeSet(DayTimeName, null);
        }

        public void BeforeSave() { }
        
        public bool BinaryData(out int id, out byte[] data)
        {
            // Returns false with no data; the save pack carries only DayTimeName.
            data = null;
            id = Int32.MinValue;
            return false;
        }
        
        public void DeserializeBinary(Dictionary<int, byte[]> data) { }
    }

    [ContextMenu("Add All Lights From Scene")]
    public void AddAllLightsFromScene()
    {
        Light[] lights_ = FindObjectsOfType<Light>();
        // Replaces the list, so presets captured earlier may pair their entries with different
        // lights.
        LightsToChange = lights_.ToList();
    }
    
    #endregion
}
