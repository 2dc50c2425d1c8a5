/*
 * A spawn point that also acts as a heater. Heat is the switch's continuous value times power,
 * while the discrete on and off events drive flame and smoke emission and the indicator glow.
 * Every value change raises OnHeat with whether heat is positive. HeatSounds is subscribed only
 * when a switch exists; it plays a one-shot and keeps a single looped variation, fading it in or
 * out instead of starting new copies.
 */
using System;
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;
using LanleTix;

public class HeaterSpawnPoint : SpawnPoint, IHeater {

	public Switch sw;

	public float Heat { get; private set; }

	public float power;

	public ParticleSystem flame;
	public ParticleSystem smoke;
	public Renderer lightIndicator;

	public string onHeatSound;
	public string onHeatLoopedSound;

	private Material lightIndicatorMaterial;
	private Tweener lightIndicatorTween;

	private SoundGroupVariation variation;


	public event Action<bool> OnHeat;


	public override void Awake() {
		base.Awake();

		if(lightIndicator.IsNotNull()) {
			lightIndicatorMaterial = lightIndicator.material;
		}

		if(sw.IsNotNull()) {
			sw.OnSwitchOn += Sw_OnSwitchOn;
			sw.OnSwitchOff += Sw_OnSwitchOff;

			sw.OnSwitchValue += Sw_OnSwitchValue;

			OnHeat += HeatSounds;
		}
	}

	public override void Update() {
		base.Update();

		TryDisplayHint();
	}

	/// <summary>
	/// The hint needs all of these: this point hovered, a movable in hand, an empty spawn, and a
	/// held movable that this point accepts.
	/// </summary>
	protected override void TryDisplayHint() {
		if (IsHovered !=  this) {
			return;
		}

		//if there is no moviable in hand
		if(Player.Me.ActiveMovable.IsNull()) {
			return;
		}

		//is there is movable already on spawn
		if(spawn.IsNotNull()) {
			return;
		}

		//if the movable is allowed to put inside
		if(IsProperMovableDestination()) {
			Game.Input.LeftClick.ShowUIHint("tut_put");
		}
	}

	private void HeatSounds(bool on) {
        if (on && !string.IsNullOrEmpty(onHeatSound))
            MasterAudio.PlaySound3DAtTransformAndForget(onHeatSound, this.transform);

        if (on) {

	        // A loop that is still playing, for example mid fade-out, is brought back to full
	        // volume instead of starting a second copy.
	        if (variation.IsNotNull() && variation.IsPlaying) {
		        variation.FadeToVolume(1f, 1f);
				return;
	        }

	        var source = MasterAudio.PlaySound3DAtTransform(onHeatLoopedSound, this.transform);

	        if (source.IsNotNull() && source.ActingVariation.IsNotNull()) {
		        variation = source.ActingVariation;
		        return;
	        }
        }
        else {
			if (variation.IsNotNull()) {
				variation.FadeOutNow();
			}
        }
    }

	private void Sw_OnSwitchValue(float switchValue) {
		// For example, switchValue 0.5 with power 40 gives Heat 20 and OnHeat(true), while
		// switchValue 0 gives OnHeat(false).
		Heat = switchValue * power;

		if (OnHeat.IsNotNull())
			OnHeat(Heat > 0);
	}

	protected virtual void Sw_OnSwitchOff() {
		if(flame.IsNotNull()) {
			flame.EnableEmission(false);
		}
		if(smoke.IsNotNull()) {
			smoke.EnableEmission(false);
		}
		ChangeLightIndicatorColor(Color.black);
	}

	protected virtual void Sw_OnSwitchOn() {
		if(flame.IsNotNull()) {
			flame.EnableEmission(true);
		}
		if(smoke.IsNotNull()) {
			smoke.EnableEmission(true);
		}
		ChangeLightIndicatorColor(Color.white);
	}

	protected virtual void ChangeLightIndicatorColor(Color color) {
		// Returns without doing anything when there is no indicator or its shader lacks an
		// emission colour.
		if(lightIndicatorMaterial.IsNull() || !lightIndicatorMaterial.HasProperty("_EmissionColor"))
			return;

		lightIndicatorTween.Kill();
		lightIndicatorTween = lightIndicatorMaterial.DOColor(color, "_EmissionColor", 0.1f);
	}
}
