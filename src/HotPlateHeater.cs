/*
 * Hot plate whose Heat is the switch's raw value. At exactly 1 it lazily creates warm-air
 * particles, turns emission on and tweens the indicator to white; below 1 it tweens to black and
 * stops emission. OnHeat reports a value above zero, so 0.5 gives OnHeat(true) with a dark
 * indicator and no particles.
 */
using System;
using UnityEngine;
using DG.Tweening;
using LanleTix;

public class HotPlateHeater : Tool, IHeater {

	[HeaderAttribute("HotPlateHeater")]
	public Switch sw;

    [SerializeField]
    private Transform _particleSpawn;

    private QualityVFXController _vFxController;

    private ParticleSystem _particle;

    public Renderer lightIndicator;
    private Material lightIndicatorMaterial;
    private Tweener lightIndicatorTween;

    public float Heat {
		get {
			return sw.Value;
		}
	}

	public event Action<bool> OnHeat;

    public override void Awake() {
        base.Awake();
        lightIndicatorMaterial = lightIndicator.material;
        sw.OnSwitchValue += Sw_OnSwitchValue; ;
    }

    private void Sw_OnSwitchValue(float switchValue) {
        // Exact float comparison, so only a value of precisely 1 counts as full on.
        if (switchValue == 1f)
        {
            if (_vFxController == null)
            {
                _vFxController = Singleton<QualityManager>.Me.GetVFX(VFXType.HotPlateWarmAir);

                _particle = Singleton<QualityManager>.Me.CreateAndPlayParticle(_vFxController, _particleSpawn != null ? _particleSpawn : transform);
            }

            lightIndicatorTween.Kill();
            lightIndicatorTween = lightIndicatorMaterial.DOColor(Color.white, "_EmissionColor", 0.1f);

            _particle.EnableEmission( true);
        }

        if (switchValue < 1f)
        {
            lightIndicatorTween.Kill();
            lightIndicatorTween = lightIndicatorMaterial.DOColor(Color.black, "_EmissionColor", 0.1f);

            // _particle is created only once the value 1 has been seen.
            if (_particle != null)
                _particle.EnableEmission( false);
        }

        if (OnHeat != null)
            OnHeat(switchValue > 0f);
    }

}
