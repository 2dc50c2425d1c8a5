/*
 * Animates the tool model in response to ChaosTool events. A mode change recolours the lights,
 * swaps the screen texture, swings the model out, turns a selector knob to the new mode's icon,
 * and at the end sets the hand pose for combat or normal use. A click plays a trigger-press tween
 * and optional recoil animations, and a click or a throw snaps an unfinished mode animation to its
 * end. It also supplies the cursor, which shows the mode's enter cursor for a short time after
 * each change.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;
using CS.GUI;

namespace CS.ChaosTool {
	public class ChaosToolVisuals : MonoBehaviour {
		[SerializeField] private ChaosTool chaosTool;

		[SerializeField] private List<Renderer> lightRenderer;
		[SerializeField] private List<SpriteRenderer> modeIcons = new List<SpriteRenderer>();

		[SerializeField] private Renderer screenRenderer;

		[SerializeField] private Vector3 combatHandOffset;

		[SerializeField] private Transform changeModeRotationTransform;
		[SerializeField] private Vector3 changeModeRotation;
		[SerializeField] private float changeModeRotationDuration;
		private Sequence changeModeRotationSequence;

		[SerializeField] private Transform triggerClickedMoveTransform;
		[SerializeField] private float triggerClickedMoveZStart;
		[SerializeField] private float triggerClickedMoveZEnd;
		private Sequence triggerClickedMoveSequence;

		[SerializeField] private Transform changeModeKnobTransform;

		[SerializeField] private SpriteRenderer modeIconTemplate;
		[SerializeField] private float knobRadious;
		[SerializeField] private float iconsAngleOffset;

		[SerializeField] private Vector3 inHandCombatRotation;
		[SerializeField] private Vector3 inHandOffRotation;

		[SerializeField] private Animator recoilAnimator;
		[SerializeField] private float afterModeChangingModeEnterCursorTime;

		private bool modeChangingModeEnterCursroEnabled;
		private float modeChangingModeEnterCursroTimeCounter;

		private bool modeChanging;

		/// <summary>
		/// Before the first mode is applied CurrentMode is null and this is false; after that a
		/// cursor is offered only in combat modes.
		/// </summary>
		public bool CursorEnabled =>
			(chaosTool.CurrentMode != null) &&
			(chaosTool.CurrentMode.CombatModeEnabled);

		public CustomCursor Cursor {
			get {
				if (modeChangingModeEnterCursroEnabled) {
					return chaosTool.CurrentMode.ModeEnterCursor;
				}

				return chaosTool.CurrentMode.Cursor;
			}
		}

		private void Awake() {
			if (chaosTool != null) {
				chaosTool.CombatEnabled += ChaosTool_CombatEnabled;
				chaosTool.ModeChanged += ChaosTool_ModeChanged;

				chaosTool.LeftClicked += ChaosTool_LeftClicked;
				chaosTool.RightClicked += ChaosTool_RightClicked;

				chaosTool.LeftReleased += ChaosTool_LeftReleased;
				chaosTool.RightReleased += ChaosTool_RightReleased;

				chaosTool.Throwed += ChaosTool_Throwed;

				// Each icon slot shows the sprite of the mode with the same index; slots beyond
				// the number of modes are hidden.
				for (int i = 0; i < modeIcons.Count; i++) {
					if (chaosTool.AvailableModesCount > i) {
						modeIcons[i].sprite = chaosTool.AvailableModes[i].Ico;
					}
					else {
						modeIcons[i].enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Counts down the enter-cursor window set in ChangeModeRotate; with
		/// afterModeChangingModeEnterCursorTime at 1.5, the enter cursor shows for about 1.5 s
		/// after a change.
		/// </summary>
		private void Update() {
			if (modeChangingModeEnterCursroTimeCounter > 0.0f) {
				modeChangingModeEnterCursroTimeCounter -= Time.deltaTime;
			}

			if (modeChangingModeEnterCursroTimeCounter <= 0.0f) {
				modeChangingModeEnterCursroEnabled = false;
			}
		}

		[ContextMenu("Prepare icons")]
		public void PrepareIcons() {
			int count = 7;

			for (int i = 0; i < count; i++) {
				float rad = ((i * 2.0f * Mathf.PI) / count) - (Mathf.Deg2Rad * iconsAngleOffset);

				Vector3 offset = new Vector3(Mathf.Cos(rad) * knobRadious, Mathf.Sin(rad) * knobRadious, 0);

				var icon = Instantiate(modeIconTemplate);
				icon.transform.SetParent(changeModeKnobTransform);
				icon.transform.localPosition = offset;
				icon.transform.LookAt(changeModeKnobTransform);
			}
		}

		private void ChaosTool_LeftClicked() {
			ChaosTool_Clicked();

			if ((recoilAnimator != null) && (!string.IsNullOrEmpty(chaosTool.CurrentMode.LeftClickRecoilAnimation))) {
				recoilAnimator.Play(chaosTool.CurrentMode.LeftClickRecoilAnimation);
			}
		}

		private void ChaosTool_RightClicked() {
			ChaosTool_Clicked();

			if ((recoilAnimator != null) && (!string.IsNullOrEmpty(chaosTool.CurrentMode.RightClickRecoilAnimation))) {
				recoilAnimator.Play(chaosTool.CurrentMode.RightClickRecoilAnimation);
			}
		}

		private void ChaosTool_LeftReleased() {
			if ((recoilAnimator != null) && (!string.IsNullOrEmpty(chaosTool.CurrentMode.LeftReleaseRecoilAnimation))) {
				recoilAnimator.Play(chaosTool.CurrentMode.LeftReleaseRecoilAnimation);
			}
		}

		private void ChaosTool_RightReleased() {
			if ((recoilAnimator != null) && (!string.IsNullOrEmpty(chaosTool.CurrentMode.RightReleaseRecoilAnimation))) {
				recoilAnimator.Play(chaosTool.CurrentMode.RightReleaseRecoilAnimation);
			}
		}

		private void ChaosTool_Clicked() {
			// Snaps any running mode-change animation to its end first, so the knob and the hand
			// pose match the current mode.
			SkipChangeModeRotation();

			// Killing the old press tween lets rapid clicks restart it from wherever the trigger
			// is. The new tween goes forward in 0.1 s, holds for 0.1 s and returns in 0.1 s.
			if (triggerClickedMoveSequence != null) {
				triggerClickedMoveSequence.Kill();
			}

			triggerClickedMoveSequence = DOTween.Sequence();

			triggerClickedMoveSequence.Append(triggerClickedMoveTransform.DOLocalMoveZ(triggerClickedMoveZEnd, 0.1f));
			triggerClickedMoveSequence.AppendInterval(0.1f);
			triggerClickedMoveSequence.Append(triggerClickedMoveTransform.DOLocalMoveZ(triggerClickedMoveZStart, 0.1f));
			triggerClickedMoveSequence.OnComplete(() => {
				triggerClickedMoveSequence = null;
			});
			triggerClickedMoveSequence.Play();
		}

		private void ChaosTool_Throwed() {
			SkipChangeModeRotation();
		}

		private void ChaosTool_ModeChanged(int index, ChaosToolMode mode) {
			foreach (var light in lightRenderer) {
				light.material.SetColor("_EmissionColor", mode.LightColor);
			}

			screenRenderer.material.SetTexture("_EmissionMap", mode.ScreenTexture);

			ChangeModeRotate(index, mode);

			if ((GUIKitchen.Me != null) && (GUIKitchen.Me.chaosTool != null) && (mode.CombatModeEnabled)) {
				GUIKitchen.Me.chaosTool.ShowModeChangeText(mode.Id);
			}
		}

		private void SkipChangeModeRotation() {
			if (changeModeRotationSequence != null) {
				// Kill(true) completes the sequence before killing it, which fires OnComplete and
				// so runs ChangeModeRotateEnd for the pending mode.
				changeModeRotationSequence.Kill(true);
			}

			changeModeRotationTransform.localRotation = Quaternion.identity;
			// The knob angle is minus the index times 360 over the number of icon slots; with
			// seven slots, index 2 gives about -102.9 degrees. The zero-duration tween sets it at
			// once.
			changeModeKnobTransform.DOLocalRotate(new Vector3(0.0f, 0.0f, -(chaosTool.CurrentModeIndex * 360.0f) / modeIcons.Count), 0.0f);

			modeChangingModeEnterCursroEnabled = false;
		}

		private void ChangeModeRotate(int index, ChaosToolMode mode) {
			modeChanging = true;

			modeChangingModeEnterCursroEnabled = true;
			modeChangingModeEnterCursroTimeCounter = afterModeChangingModeEnterCursorTime;

			// If a previous sequence is still running, it is killed without completing, so its
			// ChangeModeRotateEnd never runs and the new sequence leaves out the swing-out step.
			bool wasChanging = true;

			if (changeModeRotationSequence != null) {
				changeModeRotationSequence.Kill();
				wasChanging = false;
			}


			changeModeRotationSequence = DOTween.Sequence();

			if (wasChanging) {
				changeModeRotationSequence.Append(changeModeRotationTransform.DOLocalRotate(changeModeRotation, changeModeRotationDuration));
			}

			changeModeRotationSequence.Append(changeModeKnobTransform.DOLocalRotate(new Vector3(0.0f, 0.0f, -(index * 360.0f) / modeIcons.Count), 0.1f));
			// With changeModeRotationDuration at 0.3, the sequence swings out for 0.3 s, turns the
			// knob for 0.1 s, pauses 1 s and swings back for 0.3 s, so ChangeModeRotateEnd runs
			// after 1.7 s.
			changeModeRotationSequence.AppendInterval(1.0f);
			changeModeRotationSequence.Append(changeModeRotationTransform.DOLocalRotate(Vector3.zero, changeModeRotationDuration));
			changeModeRotationSequence.OnComplete(() => {
				ChangeModeRotateEnd(mode);
			});
			changeModeRotationSequence.Play();
		}

		private void ChaosTool_CombatEnabled(bool isCombatEnabled) {
			// Only the entry into combat is handled here, as soon as the event fires; the exit
			// from combat waits for ChangeModeRotateEnd.
			if (isCombatEnabled) {
				Player.Me.HandSpawnPoint.itemPivotTarget = combatHandOffset;
				chaosTool.PhysicsController.usePlayerRotation = false;

				chaosTool.RotateInHand = inHandCombatRotation;
			}
		}

		private void ChangeModeRotateEnd(ChaosToolMode mode) {
			changeModeRotationSequence = null;

			if (mode.CombatModeEnabled) {
				ChaosTool_CombatEnabled(true);
			}
			else {
				// The normal pose is restored only if the tool is still the player's active item,
				// so a tool thrown or put away during the animation leaves the hand alone.
				if (Player.Me.ActiveMovable == chaosTool) {
					Player.Me.HandSpawnPoint.itemPivotTarget = Vector3.zero;
					chaosTool.PhysicsController.usePlayerRotation = true;

					chaosTool.RotateInHand = inHandOffRotation;
				}
			}

			modeChanging = false;
		}
	}
}
