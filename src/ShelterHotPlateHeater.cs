/*
 * Hot plate tool whose switch drives heating visuals and the OnHeat event. Awake caches material
 * instances and subscribes to the switch value. At exactly 1, the warm-air particle is created
 * once and the effects tween on; below 1, they tween off. Heat reads the switch value directly.
 */
using System;
using DG.Tweening;
using UnityEngine;
using LanleTix;

public class ShelterHotPlateHeater : Tool, IHeater
{
    [Header("HotPlateHeater")]
    public Switch sw;
    [SerializeField] protected Transform particleSpawn;
    [SerializeField] private Renderer heater;
    [SerializeField] private Renderer lightIndicator;
    [SerializeField] private float heatingAnimationDuration = 0.1f;
    [SerializeField] private float lightIndicatorEmissionIntensity;
    [ColorUsage(true, true)] [SerializeField] private Color lightIndicatorEmissionColor = Color.white;
    [SerializeField] protected bool recursiveParticles;
    
    [Header("Particles")] 
    [SerializeField] protected VFXType warmAirParticles = VFXType.HotPlateWarmAir;

    private QualityVFXController vFxController;
    private ParticleSystem particle;

    private Material lightIndicatorMaterial;
    private Material heaterMaterial;
    private Tweener lightIndicatorTween;
    private Tweener heaterTween;

    public float Heat => sw.Value;
    
    public event Action<bool> OnHeat;
    
    public override void Awake()
    {
        base.Awake();
        lightIndicatorMaterial = lightIndicator.material;
        heaterMaterial = heater.material;
        sw.OnSwitchValue += Sw_OnSwitchValue;
    }

    /// <summary>
    /// Effects and OnHeat use different thresholds: 0.5 disables effects yet raises OnHeat(true), 1
    /// enables both, 0 gives OnHeat(false), and values above 1 change no effect but raise true.
    /// </summary>
    private void Sw_OnSwitchValue(float switchValue)
    {
        if (switchValue == 1)
        {
            // The particle is built only on the first switch to 1, at particleSpawn or at this
            // transform when that is unset, and is reused afterwards.
            if(vFxController == null)
            {
                vFxController = Singleton<QualityManager>.Me.GetVFX(warmAirParticles);
                particle = Singleton<QualityManager>.Me.CreateAndPlayParticle(vFxController, particleSpawn != null ? particleSpawn : transform);
            }
            EnableEffects();
        }

        if (switchValue < 1)
        {
            DisableEffects();
        }
        
        OnHeat?.Invoke(switchValue > 0);
    }
    
    private void EnableEffects()
    {
        lightIndicatorTween.Kill();
        heaterTween.Kill();
        // The indicator target is the emission color scaled by 2^intensity per channel; with the
        // default intensity 0 it stays as set.
        var lightIndicatorEndValue = new Color(
            lightIndicatorEmissionColor.r * Mathf.Pow(2, lightIndicatorEmissionIntensity),
            lightIndicatorEmissionColor.g * Mathf.Pow(2, lightIndicatorEmissionIntensity),
            lightIndicatorEmissionColor.b * Mathf.Pow(2, lightIndicatorEmissionIntensity));
        lightIndicatorTween = lightIndicatorMaterial.DOColor(lightIndicatorEndValue, "_EmissionColor", heatingAnimationDuration);
        heaterTween = heaterMaterial.DOColor(Color.white, "_EmissionColor", heatingAnimationDuration);
        // Relies on the caller having created the particle before this runs.
        particle.EnableEmission(true, recursiveParticles);
        particle.EnableLights(true);
    }

    private void DisableEffects()
    {
        lightIndicatorTween.Kill();
        heaterTween.Kill();
        lightIndicatorTween = lightIndicatorMaterial.DOColor(Color.black, "_EmissionColor", heatingAnimationDuration);
        heaterTween = heaterMaterial.DOColor(Color.black, "_EmissionColor", heatingAnimationDuration);
        // Guarded because the switch can drop below 1 before ever reaching 1, when no particle
        // exists yet.
        if (particle != null)
        {
            particle.EnableEmission(false, recursiveParticles);
            particle.EnableLights(false);
        }
    }
}
