/*
 * Drives a held tool with several modes. Each frame, while the player holds it and no window is
 * open, it raycasts from the cursor and routes hover, click, hold and release input to the current
 * ChaosToolMode; the sort keys cycle through the modes. A mode switch goes through SetCurrentMode,
 * which may ask for confirmation before a combat mode. ApplyCurrentMode then exits the old mode,
 * enters the new one and raises ModeChanged and CombatEnabled for listeners such as
 * ChaosToolVisuals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BC.GamingPlatforms;
using CS.GUI;
using CS.GUI.Popups;
using UnityEngine;

namespace CS.ChaosTool {
	public class ChaosTool : MovableTool {
		[SerializeField] private List<ChaosToolMode> availableModes;

		/// <summary>
		/// Index into availableModes; it can differ from CurrentMode while a confirmation popup is
		/// open or after the popup is declined.
		/// </summary>
		private int currentModeIndex;

		public event Action LeftClicked;
		public event Action RightClicked;
		public event Action LeftReleased;
		public event Action RightReleased;
		public event Action Throwed;
		public event Action<bool> CombatEnabled;

		public event Action<int, ChaosToolMode> ModeChanged;

		public ChaosToolMode CurrentMode { get; private set; }

		public ReadOnlyCollection<ChaosToolMode> AvailableModes => availableModes.AsReadOnly();

		public int AvailableModesCount => availableModes.Count;

		public int CurrentModeIndex => currentModeIndex;

		public ChaosToolVisuals Visuals { get; private set; }

		/// <summary>
		/// Static, so every instance shares it; once the confirmation popup is accepted nothing
		/// here clears it, and later combat modes apply without asking.
		/// </summary>
		public static bool Active;

		private Vector3 rotateResetVel;
		/// <summary>
		/// Object under the cursor when the button went down, so the release is sent to that object
		/// even after the cursor has moved off it.
		/// </summary>
		private Clickable clickedLeftClickable;
		private Clickable clickedRightClickable;
		private Clickable lastHoveredClickable;
		private float leftClickDelay;
		private float rightClickDelay;

		public void Start() {
			Game.SaveLoadManager.RegisterToSave(this);

			bool inAppPurchasesEnabled = GamingPlatformManager.InAppPurchases.IsDlcPurchased("chaosToolDlc", out bool isDlcPurchased);

			// Reduces to this: the tool stays only when the call returns true and the out flag
			// reports the purchase; otherwise it is removed from ActionsManager.
			if ((!inAppPurchasesEnabled) || ((inAppPurchasesEnabled) && (!isDlcPurchased))) {
				LanleTix.Singleton<ActionsManager>.Me.Remove(this);
			}

			Visuals = GetComponentInChildren<ChaosToolVisuals>();

			SetCurrentMode();
		}

		protected override void OnDestroy() {
			Game.SaveLoadManager.UnregisterFromSave(this);

			base.OnDestroy();
		}

		public override void Update() {
			base.Update();

			if (CurrentMode == null) {
				return;
			}

			if (Player.Me.ActiveMovable != this) {
				return;
			}

			if (GUIGenericWindow.AnyWindowActive) {
				return;
			}

			// The counters only tick on frames that pass the checks above, so time spent with a
			// window open or with the tool out of hand does not shorten a delay.
			if (leftClickDelay > 0.0f) {
				leftClickDelay -= Time.deltaTime;
			}

			if (rightClickDelay > 0.0f) {
				rightClickDelay -= Time.deltaTime;
			}

			bool displayingWindows = Game.Input.AdvancedControls.GetButton(false, "");

			if (!displayingWindows) {
				if (CurrentMode.CombatModeEnabled) {
					Game.KitchenServices.KitchenInput.DisableClick();
					Game.KitchenServices.KitchenInput.TryOpenPauseMenu();
				}

				if (GUIPopup.AnyPopupActive) {
					Game.KitchenServices.KitchenInput.SetCursor(false, true);
				}

				// The hand's cursor-driven rotation eases back to zero with a 0.1 s smoothing
				// time. Aiming and input only run once its magnitude is under 0.1.
				Player.Me.HandSpawnPoint.mousePosRotate = Vector3.SmoothDamp(Player.Me.HandSpawnPoint.mousePosRotate, Vector3.zero, ref rotateResetVel, 0.1f);
				if (Player.Me.HandSpawnPoint.mousePosRotate.magnitude < 0.1f) {
					Clickable clickable = Raycast(out Vector3 hitPoint);

					// Hover events fire only on a change. The old object gets false before the new
					// one gets true, so a mode tracking a single flag ends with the new state.
					if (lastHoveredClickable != clickable) {
						if (lastHoveredClickable != null) {
							CurrentMode.HandleHover(lastHoveredClickable, false);
						}

						if (clickable != null) {
							CurrentMode.HandleHover(clickable, true);
						}
					}

					lastHoveredClickable = clickable;

					if (CurrentMode.LeftClickEnabled) {
						// Every accepted click calls the handler without arguments first, then
						// exactly one of the object or point overloads, depending on whether the
						// ray hit a Clickable.
						if (Game.Input.LeftClick.GetButtonDown(true, $"chaosTool_{CurrentMode.Id}_LeftClick") && leftClickDelay <= 0.0f) {
							CurrentMode.HandleLeftClick();

							if (clickable != null) {
								CurrentMode.HandleLeftClick(clickable, hitPoint);
							}
							else {
								CurrentMode.HandleLeftClick(hitPoint);
							}

							clickedLeftClickable = clickable;
							LeftClicked?.Invoke();

							leftClickDelay = CurrentMode.LeftClickDelay;
						}
						else if (Game.Input.LeftClick.GetButtonUp(false, "")) {
							CurrentMode.HandleLeftRelease();

							if (clickedLeftClickable != null) {
								CurrentMode.HandleLeftRelease(clickedLeftClickable);
							}

							LeftReleased?.Invoke();
						}
					}

					if (CurrentMode.LeftHoldEnabled && Game.Input.LeftClick.GetButton(false, "")) {
						CurrentMode.HandleLeftHold();

						if (clickable != null) {
							CurrentMode.HandleLeftHold(clickable, hitPoint);
						}
					}

					if (CurrentMode.RightClickEnabled) {
						if (Game.Input.RightClick.GetButtonDown(true, $"chaosTool_{CurrentMode.Id}_RightClick") && rightClickDelay <= 0.0f) {
							CurrentMode.HandleRightClick();

							if (clickable != null) {
								CurrentMode.HandleRightClick(clickable, hitPoint);
							}
							else {
								CurrentMode.HandleRightClick(hitPoint);
							}

							clickedRightClickable = clickable;
							RightClicked?.Invoke();

							rightClickDelay = CurrentMode.RightClickDelay;
						}
						else if (Game.Input.RightClick.GetButtonUp(false, "")) {
							CurrentMode.HandleRightRelease();

							if (clickedRightClickable != null) {
								CurrentMode.HandleRightRelease(clickedRightClickable);
							}

							RightReleased?.Invoke();
						}
					}

					if (CurrentMode.RightHoldEnabled && Game.Input.RightClick.GetButton(false, "")) {
						CurrentMode.HandleRightHold();

						if (clickable != null) {
							CurrentMode.HandleRightHold(clickable, hitPoint);
						}
					}

					if (Game.Input.SortNext.GetButtonDown(true, "chaosTool_nextMode")) {
						SetNextMode();
					}

					if (Game.Input.SortPrevious.GetButtonDown(true, "chaosTool_prevMode")) {
						SetPrevMode();
					}

					if (Game.Input.Throw.GetButtonDown(true, "tut_throw")) {
						GUIKitchen.Me.throwProgressBar.gameObject.SetActive(true);
						Game.KitchenServices.KitchenInput.throwDown = true;
					}
				}
			}
		}

		public override Quaternion GetMoveEndRotation(SpawnPoint spawnPoint) {
			return spawnPoint.WhereTo != null ? spawnPoint.WhereTo.rotation : spawnPoint.transform.rotation;
		}

		private Clickable Raycast(out Vector3 hitPoint) {
			return Game.KitchenServices.KitchenInput.Raycast(out hitPoint, () => 20.0f, false, null, null);
		}

		private void SetNextMode() {
			if (GUIPopup.AnyPopupActive) {
				return;
			}

			// Wraps in both directions: with three modes, next turns index 2 into 3 and then 0,
			// and previous turns 0 into -1 and then 2.
			currentModeIndex++;

			if (currentModeIndex == availableModes.Count) {
				currentModeIndex = 0;
			}

			SetCurrentMode();
		}

		private void SetPrevMode() {
			if (GUIPopup.AnyPopupActive) {
				return;
			}

			currentModeIndex--;

			if (currentModeIndex < 0) {
				currentModeIndex = availableModes.Count - 1;
			}

			SetCurrentMode();
		}

		private void SetCurrentMode() {
			// Moving to a combat mode before Active is set asks for confirmation. Yes sets Active
			// and applies the mode; no only resets the index to 0 and leaves CurrentMode as it
			// was.
			if ((!Active) && (availableModes[currentModeIndex].CombatModeEnabled)) {
				GUIKitchen.Me.defaultPopup.Show("chaosTool_saveTitle", "chaosTool_saveDescription", "menu_yes", "menu_no", () => {
					Active = true;
					ApplyCurrentMode();

					Game.KitchenServices.KitchenInput.SetCursor(true, false);
				}, () => {
					currentModeIndex = 0;
					Game.KitchenServices.KitchenInput.SetCursor(true, false);
				}, "", "", "", "", true, true, true, true);
			}
			else {
				ApplyCurrentMode();
			}
		}

		private void ApplyCurrentMode() {
			// A missing previous mode counts as non-combat, so applying the first combat mode
			// raises CombatEnabled(true). After that, CombatEnabled fires only when the flag
			// changes, while ModeChanged fires on every apply.
			bool oldCombatModeEnabled = CurrentMode != null ? CurrentMode.CombatModeEnabled : false;

			if (CurrentMode != null) {
				CurrentMode.HandleModeExit();
			}

			CurrentMode = availableModes[currentModeIndex];
			CurrentMode.HandleModeEnter();
			ModeChanged?.Invoke(currentModeIndex, CurrentMode);

			if (CurrentMode.CombatModeEnabled != oldCombatModeEnabled) {
				CombatEnabled?.Invoke(CurrentMode.CombatModeEnabled);
			}

			if (CurrentMode.CombatModeEnabled) {
				Game.KitchenServices.KitchenInput.DisableClick();
			}
			else {
				Game.KitchenServices.KitchenInput.EnableClick();
			}
		}

		public override void OnThrow() {
			base.OnThrow();

			// A throw returns to mode 0 through the same confirmation logic, and Throwed is raised
			// after that mode change is requested.
			currentModeIndex = 0;
			SetCurrentMode();
			Throwed?.Invoke();
		}
	}
}
