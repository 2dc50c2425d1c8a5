/*
 * Drives sink water from a switch: sw1's on and off events recompute the water temperature, then
 * start or stop the fluid emitter and its sounds. Starting adds a liquid product part to
 * fluid.currentProducts and sets up the particles; stopping halts emission, clears those products
 * and replaces the loop sound with an end sound. WaterShouldRun decides both paths and is widened
 * by subclasses that have more switches, while isWaterRunning stops a second on event from
 * starting the water twice.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SinkTap : Tool
{
    [Header("SinkTap")]
    public Switch sw1;
    public float quantityPerSphere;
    public VirtualProductTransporter fluid;

    [SerializeField] Configuration.StandsConfiguration.VirtualProductSphereDataCell.VirtualSphereTypes virtualSphereType;
    protected QualityVFXController _ssfFluid;
    /// <summary>
    /// Set to 0 while the tap is off; it is sent to fluid and passed to newly started particles.
    /// </summary>
    protected float waterTemperature = 0.0f;
    [SerializeField] int fluidProductID = 1; 
    bool isVisualOnlyMode = false;
    bool isWaterRunning = false;

    public virtual bool WaterShouldRun
    {
        get
        {
            return sw1.Mode > 0;
        }
    }

    public override void Awake()
    {
        if (sw1 == null)
        {
            Debug.LogErrorFormat("[SinkTap] No sink bound!");
            return;
        }
        sw1.OnSwitchOn += Sw_OnSwitchOn;
        sw1.OnSwitchOff += Sw_OnSwitchOff;
    }

    protected virtual void ChangeTemeperature()
    {
        if (sw1.Mode == 0)
        {
            waterTemperature = 0;
        }
        else
        {
            waterTemperature = Constants.Me.fluidInfos.StartingFluidsTemperature;
        }
		
		if (fluid != null)
        {
            fluid.SetTemperature(waterTemperature);
        }
    }

    public void ChangeWaterStartPoint()
    {
        if (fluid != null)
        {
            fluid.particleStartPosition = fluid.transform;
        }
    }

    public void SwitchModeToVisualOnly()
    {
        isVisualOnlyMode = true;
        fluid.SwitchModeToVisualOnly();
    }

    public void SwitchModeToDefault()
    {
        isVisualOnlyMode = false;
        fluid.SwitchModeToVisualDefault();
    }

    protected virtual void Sw_OnSwitchOn()
    {
        ChangeTemeperature();
        if (WaterShouldRun && !isWaterRunning)
        {
            isWaterRunning = true;
            // This local fluid is a new liquid part cloned from the product group's stats, so the
            // field has to be reached as this.fluid.
            ProductPartStats fluid = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(fluidProductID).stats.CloneToPartStats(fluidProductID, ProductType.Liquid, 1);

            if (_ssfFluid == null)
            {
                // Fetched once and reused on every later start.
                _ssfFluid = LanleTix.Singleton<QualityManager>.Me.GetVFX(VFXType.WaterSink);
            }

            this.fluid.currentProducts.Add(fluid, 1);
            this.fluid.SetParticle(_ssfFluid, this.fluid.transform, -1, quantityPerSphere, waterTemperature, virtualSphereType, null);


            MasterAudio.PlaySound3DAtTransform("Water_Running_Start", transform);
            // The loop's start is delayed by 4.4 s.
            MasterAudio.PlaySound3DAtTransform("Water_Running_Loop", transform, 1.0f, null, 4.4f);


            
        }
    }

    protected virtual void Sw_OnSwitchOff()
    {
		ChangeTemeperature();
        // With several switches, turning one off leaves the water running while another still has
        // a non-zero mode.
        if (!WaterShouldRun)
        {
            this.fluid.StopCreate();
            isWaterRunning = false;
            fluid.currentProducts.Clear();
            
            // Stops every sound on this transform, including the running loop, before the end
            // sound plays.
            MasterAudio.StopAllSoundsOfTransform(transform);


            MasterAudio.PlaySound3DAtTransform("Water_Running_End", transform);
        }
    }

}
