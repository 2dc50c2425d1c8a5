/*
 * Turns a switch's on and off events into a heat value, an emissive glow, warm-air particles and a
 * looping sound. Awake caches the renderer's material and subscribes to the switch. Each switch
 * event sets turnedOn, kills the running tweens, starts a 0.1 s emission-colour tween and a tween
 * that moves heatLevel toward 1 or 0 over heatOnTime or heatOffTime, then raises OnHeat.
 */
using System;
using UnityEngine;
using DG.Tweening;
using LanleTix;
using DarkTonic.MasterAudio;

public class GrillHeater : Tool, IHeater {

	[HeaderAttribute("GrillHeater")]
	public Switch sw;
    [SerializeField]
    private VFXType particlesType = VFXType.GrillWarmAir;
    [SerializeField]
    private string turnedOnSound;
    [SerializeField]
    private Transform _particleSpawn;

	[SerializeField]
	private bool recursiveParticles;

	[SerializeField]
	private bool useCustomEmmisiveColors;

	[SerializeField]
	[ColorUsage(true,true)]
	private Color customOnColor;

	[SerializeField]
	[ColorUsage(true,true)]
	private Color customOffColor;

	public Renderer rend;
	private Material mat;
	private Tweener materialTween;
	private Tweener levelTween;
	private bool turnedOn;
	private float heatLevel;

	public float heatOnTime;
	public float heatOffTime;
	public float heatMin;
	public float heatMax;

	private QualityVFXController _vFxController;

	private ParticleSystem _particle;


	public event System.Action<bool> OnHeat;

	/// <summary>
	/// Reads as zero as soon as the switch is off, even while heatLevel is still falling; otherwise
	/// heatMin 100, heatMax 200 and heatLevel 0.5 give 150.
	/// </summary>
	public float Heat {
		get {
			if(!turnedOn)
				return 0;
			return Mathf.Lerp(heatMin, heatMax, heatLevel);
		}
	}

	private void Awake() {
		// Renderer.material returns a per-renderer instance, so the colour tweens change only this
		// grill.
		mat = rend.material;
		if(sw != null) {
			sw.OnSwitchOn += Sw_OnSwitchOn;
			sw.OnSwitchOff += Sw_OnSwitchOff;
		}
	}

	private void Sw_OnSwitchOff() {
		turnedOn = false;

		_particle.EnableEmission(false, recursiveParticles);
		_particle.EnableLights(false);

		// Killing first stops an earlier ramp from writing heatLevel alongside the new one.
		materialTween.Kill();
		levelTween.Kill();

		if(useCustomEmmisiveColors) {
			materialTween = mat.DOColor( turnedOn ? customOnColor : customOffColor, "_EmissionColor", 0.1f );
		} else {
			materialTween = mat.DOColor( turnedOn ? Color.white : Color.black, "_EmissionColor", 0.1f );
		}

		// Starts from the current heatLevel, so switching off halfway through warming fades down
		// from where it reached.
		levelTween = DOTween.To(x => heatLevel = x, heatLevel, 0, heatOffTime);

        if (turnedOnSound.IsNotEmpty())
            MasterAudio.StopSoundGroupOfTransform(transform, turnedOnSound);

		if(OnHeat != null)
			OnHeat(false);

    }

	private void Sw_OnSwitchOn() {
		turnedOn = true;

		// The particle system is created only on the first switch-on and is then reused by
		// toggling its emission.
		if (_vFxController == null)
		{
			_vFxController = Singleton<QualityManager>.Me.GetVFX(particlesType);

            _particle = Singleton<QualityManager>.Me.CreateAndPlayParticle(_vFxController, _particleSpawn != null ? _particleSpawn : transform);
		}

		_particle.EnableEmission( true, recursiveParticles);
		_particle.EnableLights( true);

	    if (turnedOnSound.IsNotEmpty())
            MasterAudio.PlaySound3DAtTransform(turnedOnSound, this.transform);

	    materialTween.Kill();
		levelTween.Kill();

		if(useCustomEmmisiveColors) {
			materialTween = mat.DOColor( turnedOn ? customOnColor : customOffColor, "_EmissionColor", 0.1f );
		} else {
			materialTween = mat.DOColor( turnedOn ? Color.white : Color.black, "_EmissionColor", 0.1f );
		}

		levelTween = DOTween.To(x => heatLevel = x, heatLevel, 1, heatOnTime);

		if(OnHeat != null)
			OnHeat(true);
	}
}
