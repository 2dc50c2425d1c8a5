using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Central player input: hover, click locking, cursor, vibration and throw state.
/// </summary>
public interface IKitchenInputService : IKitchenService, Initialization.IInitializable
{
	/// <summary> Decides the player can move </summary>
	bool PlayerMovementEnabled { get; set; }

	bool IsLocked { get; set; }

	/// <summary> If true hover will never change. Not even by calling Kitchen Input ReCheckHover() manually.
	/// Hover can be unlocked again only by directly using hoverIsLocked. </summary>
	bool HoverIsLocked { get; set; }

	bool IsForceFeedbackEnabled { get; set; }

	/// <summary> Decides if skip time </summary>
	bool TimeSkipping { get; set; }

	bool CursorLocked { get; set; }

	bool CursorVisible { get; set; }

	bool IsJoystickEnabled { get; }

	bool HoverAllTypes { get; }

	bool Shift { get; }

	bool ClickLocked { get; }

	bool throwDown { get; set; }

	float mouseSensitivity { get; set; }

	float hoverRange { get; }

	float maxHoverRange { get; }

	float hoverRangeStep { get; }

	float ThrowForce { get; }

	/// <summary> will prepare second available target for other components to use </summary>
	Clickable hoveredClickable { get; }

	/// <summary> Current hovered clickable. Will not change even for client code during OnClick (because OnClick
	/// callback occurs AFTER clickable is deactivated already) </summary>
	Clickable CurrentHovered { get; }

	/// <summary> Previous hovered clickable. Will not change even for client code during OnClick (because OnClick
	/// callback occurs AFTER clickable is deactivated already) </summary>
	Clickable LastHovered { get; }

	Clickable secondHovered { get; }

	Vector3 hoveredHitPoint { get; }

	Vector3 temphoveredHitPoint { get; }

	/// <summary> Id btn is pressed over a clickable then range holding will enable all the others clickable in the
	/// same cathegory to be activated </summary>
	List<Clickable> hoveredRangeClickables { get; set; }

	/// <summary> Every PhotoMode is using same instance, to prevent spawning another scene in kitchen </summary>
	PhotoModeCamera PhotoCamera { get; }

	/// <summary>
	/// The two-argument overloads set the high and low motors apart.
	/// </summary>
	void ForceFeedbackVibration(float force);

	void ForceFeedbackVibration(float forceH, float forceL);

	void ForceFeedbackImpulse(float force, float time);

	void ForceFeedbackImpulse(float forceH, float forceL, float time);

	void DisableClick();

	void EnableClick();

	/// <summary>
	/// Sets the click state straight from a saved value.
	/// </summary>
	void RestoreClick(bool value = true);

	void SetCursor(bool locked, bool visible = false);

	void TryOpenPauseMenu();

	/// <summary>
	/// -1 keeps the current hover range.
	/// </summary>
	void RefreshHover(float newHoverRange = -1f);

	/// <summary> Will look for clickables only in custom raycast input range </summary>
	Clickable Raycast(out Vector3 hitPoint, Func<float> raycastRange, bool lookAtCustomOutlineClickable = false,
		List<Clickable> additionalClickables = null, Func<Clickable, float, bool> additionalRaycastRangeCheck = null);

	bool IsInPlayerHand(IMovable movable);

	void TurnOffHover();
}
