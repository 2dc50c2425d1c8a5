/*
 * A fire extinguisher that toggles between an armed and an unarmed state with the special-action
 * button while held. It sprays while the left button is held. The Active property handles arming:
 * it blocks putting down, drives the action animation and plays pin sounds. Set turns the spray on
 * or off as one unit, covering the stop-fire object, the particles, the sprinkler, the looping
 * sound and the trigger tween. Pausing outside photo mode, throwing, and leaving a spawn point all
 * shut the spray down.
 */
using CS.GUI;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using LanleTix;

public class Extinguisher : DummyMovable
{
	private const int defaultLayerIndex = 8;

	private const int usingLayerIndex = 0;

	private bool active;

	private bool leftKey;

	public GameObject stopFire;

	public ParticleSystem particles;

	public Transform trigger;

	public Vector3 triggerStartRot;

	public Vector3 triggerEndRot;

	private new FireSprinkler sprinkler;

	public bool Active
	{
		get
		{
			return active;
		}
		set
		{
			// Assigning the current value does nothing, so sounds and the crossfade fire only on a
			// real change.
			if (active != value)
			{
				active = value;
				BlockPuttingDown = active;
				// The crossfade target is 0 when arming and 1 when disarming.
				AnimationController.CrossFade(MovableAnimationType.ACTION, (!active) ? 1 : 0);
				if (!active)
				{
					// Disarming also stops any spray in progress, so a held left button cannot
					// keep spraying after the pin goes back.
					Set(s: false);
					MasterAudio.PlaySound3DAtTransform("ExtinguisherPinWithDelay", base.transform);
				}
				else
				{
					MasterAudio.PlaySound3DAtTransform("ExtinguisherPin", base.transform);
				}
				Game.KitchenServices.KitchenInput.EnableClick();
			}
		}
	}

	public bool StopFireActive => stopFire.activeSelf;

	public override void OnMoveEnd(SpawnPoint to, Vector3 offset)
	{
		base.OnMoveEnd(to, offset);
		if (to == Player.Me.HandSpawnPoint)
		{
			base.transform.rotation = Player.Me.HandSpawnPoint.transform.rotation;
		}
	}

	private void Start()
	{
		sprinkler = stopFire.GetComponent<FireSprinkler>();
		if (sprinkler != null)
		{
			sprinkler.DeactivateSprinkler();
		}
	}

	public override void Update()
	{
		if (GameManager.Paused && !GUIKitchen.Me.photoMode.Active)
		{
			// Pausing outside photo mode clears the held-button state and disarms. It then returns
			// before base.Update, so nothing else runs during the pause.
			leftKey = false;
			Set(s: false);
			Active = false;
			return;
		}
		base.Update();
		if (Game.KitchenServices.KitchenInput.IsInPlayerHand(this))
		{
			// The else-if lets each press toggle only once per frame. Only one of the two prompts
			// can match the current state.
			if (Active && Game.Input.SpecialAction.GetButtonDown(true, "tut_extinguisherOff"))
			{
				Active = !Active;
			}
			else if (!Active && Game.Input.SpecialAction.GetButtonDown(true, "tut_extinguisherOn"))
			{
				Active = !Active;
			}
		}
		if (Active)
		{
			bool wasLeftKey = leftKey;
			if (!leftKey && Game.Input.LeftClick.GetButtonDown(true, "tut_extinguisherStopFireOn"))
			{
				leftKey = true;
			}
			if (leftKey && Game.Input.LeftClick.GetButtonUp(true, "tut_extinguisherStopFireOff"))
			{
				leftKey = false;
			}
			// Set runs only when the held state changes, so sounds and tweens are not restarted
			// every frame.
			if (leftKey != wasLeftKey)
			{
				Set(leftKey);
			}
		}
	}

	private void Set(bool s)
	{
		stopFire.SetActive(s);
		particles.EnableEmission(s);
		if (s)
		{
			if (sprinkler != null)
			{
				sprinkler.ActivateSprinkler();
			}
			MasterAudio.PlaySound3DFollowTransform("Fire_Extinguisher_Audio", base.transform);
			// DOKill cancels any trigger tween still running, so a quick press and release do not
			// leave two rotations competing. Each tween takes 0.3 seconds.
			trigger.DOKill();
			trigger.DOLocalRotate(triggerEndRot, 0.3f);
		}
		else
		{
			if (sprinkler != null)
			{
				sprinkler.DeactivateSprinkler();
			}
			MasterAudio.StopAllSoundsOfTransform(base.transform);
			trigger.DOKill();
			trigger.DOLocalRotate(triggerStartRot, 0.3f);
		}
	}

	public override SpawnPoint OnDrop(SpawnPoint where)
	{
		if (Active)
		{
			// Returning null refuses the drop while the extinguisher is armed.
			return null;
		}
		return base.OnDrop(where);
	}

	public override void OnThrow()
	{
		base.OnThrow();
		Set(s: false);
	}

	public override void UnRegisterFromSpawnPoint()
	{
		if (Active)
		{
			Active = false;
		}
		// The pick sound plays only when leaving an ExtinguisherSpawnPoint.
		if (OwnerSpawnPoint is ExtinguisherSpawnPoint)
		{
			MasterAudio.PlaySound("ExtinguisherPick");
		}
		base.UnRegisterFromSpawnPoint();
	}
}
