/*
 * Shows the player's cash on a HUD panel that fades in and out. Change picks a colour from the
 * sign of the difference and, when the object is active, starts Appear. Appear scrolls the number
 * from the old value to the new one and calls BumpVisibility every frame to keep the panel shown.
 * Update lowers showPercentage on each frame that was not bumped and turns it into the canvas
 * alpha through an eased curve. Fading stops while ShowIgnoringBumping is set or the game is in
 * Sandbox state. All text output goes through the virtual SetText and SetTextColor, which the TMP
 * subclass redirects to another text component.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WI;

public class GUIMoneyMonitor : MonoBehaviour
{
	[SerializeField]
	private Text bankText;

	[SerializeField]
	private Image cookbuck;

	[SerializeField]
	private CanvasGroup canvasGroup;

	public float fadeSpeed = 2f;

	public float maxMoneyScrollTime = 5f;

	/// <summary>
	/// Each Appear start, and the Sandbox path, increments this id. An older Appear still in its
	/// scroll loop sees the mismatch after its next frame and stops, so only the newest scroll
	/// writes the text.
	/// </summary>
	private long currentCoroutineID;

	[SerializeField]
	protected Color negativeColor;

	[SerializeField]
	protected Color goldenColor;

	[SerializeField]
	protected Color positiveColor;

	protected bool isAnimating;

	/// <summary>
	/// Visibility level in 0..1 that BumpVisibility raises and Update lowers; Alpha is derived from
	/// it each frame.
	/// </summary>
	private float showPercentage;

	/// <summary>
	/// BumpVisibility sets it and Update clears it every frame, so the fade-out step only happens
	/// on frames with no bump.
	/// </summary>
	private bool bumped;

	/// <summary>
	/// If set to true, bumping the HUD will have no effect
	/// </summary>
	private bool showIgnoring;

	/// <summary>
	/// If set to true, bumping the HUD will have no effect
	/// </summary>
	public bool ShowIgnoringBumping
	{
		get
		{
			return showIgnoring;
		}
		set
		{
			showIgnoring = value;
			// Turning this on forces full alpha and resets the text and icon to the current cash
			// in the golden colour. Turning it off changes nothing until Update resumes fading.
			if (showIgnoring)
			{
				Alpha = 1f;
				ShowNeutral();
			}
		}
	}

	public float Alpha
	{
		get
		{
			return canvasGroup.alpha;
		}
		set
		{
			canvasGroup.alpha = value;
		}
	}

	public void BumpVisibility()
	{
		if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
		{
			bumped = true;
			// Each bump adds the frame's unscaled time times fadeSpeed. For example 0.016 s * 2 =
			// 0.032, so about half a second of bumps at fadeSpeed 2 reaches full visibility.
			showPercentage = Mathf.Clamp(showPercentage + Time.unscaledDeltaTime * fadeSpeed, 0f, 1f);
		}
	}

	public void HideInstant()
	{
		// Stopping coroutines ends any running Appear, so it can't bump the panel back into view
		// after the alpha is zeroed.
		StopAllCoroutines();
		showPercentage = 0f;
		Alpha = 0f;
	}

	protected virtual void Update()
	{
		if (!ShowIgnoringBumping && !LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
		{
			// The decrement below has no floor, so the level can drop under 0 for one frame; it is
			// pulled back into 0..1 on the next frame.
			if (showPercentage > 1f)
			{
				showPercentage = 1f;
			}
			else if (showPercentage < 0f)
			{
				showPercentage = 0f;
			}
			if (!bumped)
			{
				// The step is a fixed amount per frame because Time.fixedDeltaTime is constant:
				// with a 0.02 fixed step and fadeSpeed 2 the level drops by 0.04 each frame, so
				// the fade-out length counts frames, not seconds.
				showPercentage -= Time.fixedDeltaTime * fadeSpeed;
			}
			bumped = false;
			Alpha = PresentationUtils.SinPow01WithMargins(showPercentage, 0.6f, 0f, 0f);
		}
	}

	public void Change(float oldValue, float newValue)
	{
		float difference = newValue - oldValue;
		// Scroll time is 0.01 s per unit of change, capped at maxMoneyScrollTime. A change of 250
		// scrolls for 2.5 s, and a change of 2000 is capped at 5 s by default.
		float scrollTime = Mathf.Clamp(Mathf.Abs(difference) * 0.01f, 0f, maxMoneyScrollTime);
		if (difference < 0f)
		{
			SetTextColor(negativeColor);
			cookbuck.color = negativeColor;
		}
		else if (difference > 0f)
		{
			SetTextColor(positiveColor);
			cookbuck.color = positiveColor;
		}
		else
		{
			SetTextColor(goldenColor);
			cookbuck.color = goldenColor;
		}
		// Coroutines can't start on an inactive object, so the text jumps straight to the new
		// value instead.
		if (base.isActiveAndEnabled)
		{
			StartCoroutine(Appear(oldValue, newValue, scrollTime));
		}
		else
		{
			SetText(newValue);
		}
	}

	public void ShowNeutral()
	{
		SetTextColor(goldenColor);
		SetText(PlayerStats.Me.Cash);
		cookbuck.color = goldenColor;
	}

	protected IEnumerator Appear(float oldValue, float newValue, float visibleTime)
	{
		// In Sandbox state the counter is not animated. The id increment still cancels any older
		// Appear waiting on its next frame.
		if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
		{
			currentCoroutineID++;
			isAnimating = false;
			SetText(newValue);
			yield break;
		}
		isAnimating = true;
		float fadeInTime = 0.5f;
		float fadeOutTime = 0.8f;
		float time = 0f;
		// The scroll lasts a fixed 0.5 s plus the requested time. With visibleTime 2.5 the text
		// reaches newValue after about 3 s.
		float target = fadeInTime + visibleTime;
		long coroutineId = ++currentCoroutineID;
		while (time < target)
		{
			BumpVisibility();
			// Progress is taken before time advances, so the last loop frame still shows a value
			// short of newValue; the SetText after the loop writes the exact value.
			float progress = time / target;
			SetText(Mathf.Lerp(oldValue, newValue, progress));
			time += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
			// The check follows the frame wait, so a newer Change that started during this frame
			// stops this scroll before it writes again.
			if (coroutineId != currentCoroutineID)
			{
				yield break;
			}
		}
		SetText(newValue);
		// Bumping continues for 0.8 s after the number settles, so the panel stays fully shown
		// before Update begins fading it. This loop does not check the id.
		float fadeTime = Time.unscaledTime + fadeOutTime;
		while (Time.unscaledTime < fadeTime)
		{
			BumpVisibility();
			yield return null;
		}
		isAnimating = false;
	}

	protected virtual void SetText(float cashValue)
	{
		SetText(FormatCash(cashValue));
	}

	protected virtual void SetText(string value)
	{
		bankText.text = value;
	}

	protected virtual void SetTextColor(Color color)
	{
		bankText.color = color;
	}

	protected virtual string FormatCash(float value)
	{
		// F0 formats the value with no decimal places.
		return value.ToString("F0");
	}
}
