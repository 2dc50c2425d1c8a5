/*
 * Runs a free-orbit photo camera around a plate at the checkout. Activate parents the pivot to a
 * chosen camera point, pauses game time through GameManager, and then either shows the view at
 * once or fades an opaque cover off it; Deactivate reverses these steps and hides the objects.
 * While the component is enabled, Update turns move input into yaw and pitch with momentum, and
 * turns scroll or right-stick input into a clamped dolly along the camera parent's local x. All
 * motion and fades use unscaled time, so they run regardless of Time.timeScale.
 */
using System;
using System.Collections;
using UnityEngine;
using LanleTix;

public class CheckoutPhotoMode : MonoBehaviour
{
	public Camera camera;

	/// <summary>
	/// Range for the camera parent's local x, applied every Update after zoom input.
	/// </summary>
	public float cameraMinX = 0.14f;

	public float cameraMaxX = 0.4f;

	public float rotationSpeed = 90f;

	public float zoomSpeed = 1.5f;

	public float defaultRotationY;

	public float defaultRotationZ = 15f;

	/// <summary>
	/// Yaw and pitch limits in degrees; rotationZMin also sets where the pivot height offset
	/// starts.
	/// </summary>
	public float rotationYMin = -100f;

	public float rotationYMax = 100f;

	public float rotationZMin = 15f;

	public float rotationZMax = 100f;

	public Transform[] cameraPoints;

	public Transform cameraParent;

	public Transform tabletSlot;

	/// <summary>
	/// Opaque and transparent black for the whiteFade cover: the shown color hides the scene and
	/// the hidden color reveals it.
	/// </summary>
	private Color shownFadeColor = new Color(0f, 0f, 0f, 1f);

	private Color hiddenFadeColor = new Color(0f, 0f, 0f, 0f);

	private bool _active;

	[SerializeField]
	private Transform pivotBase;

	[SerializeField]
	private SpriteRenderer whiteFade;

	private float rotationY;

	private float rotationZ;

	/// <summary>
	/// Speed factor in 0..1 used both while input is held and while coasting; momentumY and
	/// momentumZ keep the last raw input so the view keeps drifting that way after release.
	/// </summary>
	private float momentum;

	private float momentumY;

	private float momentumZ;

	public bool Active
	{
		get
		{
			return _active;
		}
		set
		{
			// Setting true turns on photo effects for this camera and switches the tutorial hint
			// scheme; setting false only turns the effects off.
			_active = value;
			if (_active)
			{
				Singleton<PhotoModeEffects>.Me.TurnOn(camera);
				CS.GUI.GUIKitchen.Me.photoMode.SetTutorialControlsScheme(PhotoModeControlsScheme.CheckoutPhotoMode);
			}
			else
			{
				Singleton<PhotoModeEffects>.Me.TurnOff();
			}
		}
	}

	public void Activate(float fadeOutDelay, float fadeOutTime, int CameraPointIndex, Action OnDone = null)
	{
		Singleton<GameManager>.Me.PauseTime();
		// A negative index, such as -1 from a search that found no occupied point, falls back to
		// the first camera point.
		int pointIndex = ((CameraPointIndex >= 0) ? CameraPointIndex : 0);
		pivotBase.gameObject.SetActive(true);
		pivotBase.SetParent(cameraPoints[pointIndex]);
		pivotBase.localPosition = Vector3.zero;
		base.gameObject.SetActive(true);
		// Any positive delay or fade time goes through the coroutine, which sets Active at once
		// and fires OnDone only after the fade; with both at zero the view shows immediately.
		if (fadeOutDelay > 0f || fadeOutTime > 0f)
		{
			StartCoroutine(ActivateInTime(fadeOutDelay, fadeOutTime, OnDone));
			return;
		}
		Active = true;
		whiteFade.color = hiddenFadeColor;
		OnDone?.Invoke();
	}

	public void Deactivate(float fadeInDelay, float fadeInTime, Action OnDone = null)
	{
		Singleton<GameManager>.Me.UnpauseTime();
		if (fadeInDelay > 0f || fadeInTime > 0f)
		{
			// Passing -1 makes DeactivateInTime wait for the whole fade before hiding the objects.
			StartCoroutine(DeactivateInTime(fadeInDelay, fadeInTime, -1f, OnDone));
			return;
		}
		Active = false;
		whiteFade.color = shownFadeColor;
		base.gameObject.SetActive(false);
		pivotBase.gameObject.SetActive(false);
		OnDone?.Invoke();
	}

	public void ResetPivot()
	{
		rotationY = defaultRotationY;
		rotationZ = defaultRotationZ;
		pivotBase.localRotation = Quaternion.Euler(0f, rotationY, rotationZ);
		// Zero momentum stops any coasting left over from the previous session.
		momentum = 0f;
	}

	private void Update()
	{
		// Input is ignored while a screenshot action is pending, and also with a joystick unless
		// the UI is hidden.
		if (Singleton<PhotoModeEffects>.Me.WaitingForScreenshotAction || (Game.Input.JoystickControl && !Singleton<PhotoModeEffects>.Me.HideUI))
		{
			return;
		}
		float horizontalInput = Game.Input.MoveHorizontal.GetAxisRaw();
		float verticalInput = Game.Input.MoveVertical.GetAxisRaw();
		float zoomInput = 0f;
		// Scroll is used with mouse and keyboard, right-stick vertical with a joystick, both
		// scaled by 0.005; with zoomSpeed 1.5, a raw value of 1 moves the camera 0.0075 units
		// along x in that frame.
		zoomInput = ((!Game.Input.JoystickControl) ? (Game.Input.Scroll.GetAxisRaw() * 0.005f) : (Game.Input.CameraVertical.GetAxisRaw() * 0.005f));
		Vector3 localPosition = cameraParent.localPosition;
		if (horizontalInput != 0f || verticalInput != 0f)
		{
			// Momentum grows by twice the stronger axis per second, so a fully held stick reaches
			// full speed after 0.5 s; at rotationSpeed 90 that is 90 degrees per second.
			momentum += Mathf.Max(Mathf.Abs(horizontalInput), Mathf.Abs(verticalInput)) * Time.unscaledDeltaTime * 2f;
			if (momentum > 1f)
			{
				momentum = 1f;
			}
			if (momentum < 0f)
			{
				momentum = 0f;
			}
			momentumY = horizontalInput;
			momentumZ = verticalInput;
			rotationY -= horizontalInput * Time.unscaledDeltaTime * rotationSpeed * momentum;
			rotationZ += verticalInput * Time.unscaledDeltaTime * rotationSpeed * momentum;
		}
		else
		{
			// Without input, momentum drains by 3 per second, so from 1 the view coasts in the
			// last direction for about a third of a second.
			momentum -= Time.unscaledDeltaTime * 3f;
			if (momentum > 1f)
			{
				momentum = 1f;
			}
			if (momentum < 0f)
			{
				momentum = 0f;
			}
			rotationY -= momentumY * Time.unscaledDeltaTime * rotationSpeed * momentum;
			rotationZ += momentumZ * Time.unscaledDeltaTime * rotationSpeed * momentum;
		}
		localPosition.x -= zoomInput * zoomSpeed;
		rotationY = Mathf.Clamp(rotationY, rotationYMin, rotationYMax);
		rotationZ = Mathf.Clamp(rotationZ, rotationZMin, rotationZMax);
		localPosition.x = Mathf.Clamp(localPosition.x, cameraMinX, cameraMaxX);
		Vector3 localPosition2 = pivotBase.localPosition;
		localPosition2.y = GetPivotPositionOffsetY(rotationZ);
		pivotBase.localPosition = localPosition2;
		pivotBase.localRotation = Quaternion.Euler(0f, rotationY, rotationZ);
		cameraParent.localPosition = localPosition;
	}

	/// <summary>
	/// Maps pitch above rotationZMin, clamped to 0..50 degrees, linearly onto -0.16 to -0.21.
	/// Example: with a minimum of 15, rotationZ 40 gives 25, so -0.16 - 0.05 * 0.5 = -0.185.
	/// </summary>
	private float GetPivotPositionOffsetY(float rotationZ)
	{
		rotationZ -= rotationZMin;
		rotationZ = Mathf.Clamp(rotationZ, 0f, 50f);
		return -0.16f + -0.05f * (rotationZ / 50f);
	}

	public IEnumerator ActivateInTime(float fadeOutDelay, float fadeOutTime, Action OnDone = null)
	{
		Active = true;
		// The cover starts opaque and fades out after fadeOutDelay real seconds.
		whiteFade.color = shownFadeColor;
		yield return new WaitForSecondsRealtime(fadeOutDelay);
		yield return StartCoroutine(FadeToColor(whiteFade, hiddenFadeColor, fadeOutTime));
		OnDone?.Invoke();
	}

	public IEnumerator DeactivateInTime(float fadeInDelay, float fadeInTime, float disableTime = -1f, Action OnDone = null)
	{
		Active = false;
		whiteFade.color = hiddenFadeColor;
		yield return new WaitForSeconds(fadeInDelay);
		// A negative disableTime waits for the fade to finish; otherwise the fade runs on its own
		// and the objects are hidden after disableTime, whether or not the fade is done.
		if (disableTime < 0f)
		{
			yield return StartCoroutine(FadeToColor(whiteFade, shownFadeColor, fadeInTime));
		}
		else
		{
			StartCoroutine(FadeToColor(whiteFade, shownFadeColor, fadeInTime));
			yield return new WaitForSeconds(disableTime);
		}
		base.gameObject.SetActive(false);
		pivotBase.gameObject.SetActive(false);
		OnDone?.Invoke();
	}

	/// <summary>
	/// Lerps from the sprite's current color, not from a fixed start. passedTime is capped at time
	/// so the last step lands exactly on t = 1; with a time of zero or less the loop is skipped and
	/// the target color is set directly.
	/// </summary>
	private IEnumerator FadeToColor(SpriteRenderer sprite, Color targetColor, float time = 1f)
	{
		Color startColor = sprite.color;
		float passedTime = 0f;
		while (passedTime < time)
		{
			passedTime += Time.unscaledDeltaTime;
			if (passedTime > time)
			{
				passedTime = time;
			}
			sprite.color = Color.Lerp(startColor, targetColor, passedTime / time);
			yield return null;
		}
		sprite.color = targetColor;
	}
}
