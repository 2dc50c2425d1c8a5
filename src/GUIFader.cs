/*
 * Fades a CanvasGroup toward a target state set by ToFadeOut. Update steps alpha by
 * unscaledDeltaTime / TransitionTime and raises FadedIn or FadedOut once, when alpha reaches its
 * bound. Clearing ToFadeOut restores interactable and raycasts at once. A completed fade-out turns
 * interactable off. Awake treats a starting alpha of 0 as faded out, so the group stays hidden.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class GUIFader : MonoBehaviour
{
	public event Action FadedIn;

	public event Action FadedOut;

	public float Alpha
	{
		get
		{
			return this.canvasGroup.alpha;
		}
		set
		{
			this.canvasGroup.alpha = value;
		}
	}

	public bool ToFadeOut
	{
		get
		{
			return this.to_fade;
		}
		set
		{
			this.to_fade = value;
			// The setter can run before Awake has cached the CanvasGroup.
			if (this.canvasGroup != null)
			{
				this.canvasGroup.interactable = !this.to_fade;
				this.canvasGroup.blocksRaycasts = !this.to_fade;
			}
		}
	}

	private void Awake()
	{
		this.canvasGroup = base.GetComponent<CanvasGroup>();
		if (this.Alpha == 0f)
		{
			this.ToFadeOut = true;
		}
	}

	public void Fade(bool fadeIn)
	{
		if (fadeIn)
		{
			this.FadeIn();
			return;
		}
		this.FadeOut();
	}

	public void FadeOut()
	{
		this.ToFadeOut = true;
	}

	public void FadeIn()
	{
		this.ToFadeOut = false;
	}

	public void FadeInstant(bool fadeIn)
	{
		if (fadeIn)
		{
			this.InstantFadeIn();
			return;
		}
		this.InstantFadeOut();
	}

	/// <summary>
	/// Setting alpha to 1 first leaves Update nothing to do, so FadedIn is not raised;
	/// InstantFadeOut works the same way with FadedOut.
	/// </summary>
	public void InstantFadeIn()
	{
		this.Alpha = 1f;
		this.FadeIn();
	}

	public void InstantFadeOut()
	{
		this.Alpha = 0f;
		this.FadeOut();
	}

	private void Update()
	{
		if (this.Alpha > 0f && this.ToFadeOut)
		{
			// Example: TransitionTime 0.25 with 0.05 s frames lowers alpha by 0.2 per frame, so a
			// fade from 1 takes five frames.
			this.Alpha -= Time.unscaledDeltaTime / this.TransitionTime;
			if (this.Alpha > 0f)
			{
				return;
			}
			this.Alpha = 0f;
			this.canvasGroup.interactable = false;
			Action fadedOut = this.FadedOut;
			if (fadedOut != null)
			{
				fadedOut();
			}
		}
		else if (this.Alpha < 1f && !this.ToFadeOut)
		{
			this.Alpha += Time.unscaledDeltaTime / this.TransitionTime;
			if (this.Alpha >= 1f)
			{
				this.Alpha = 1f;
				this.canvasGroup.interactable = true;
				Action fadedIn = this.FadedIn;
				if (fadedIn != null)
				{
					fadedIn();
				}
			}
		}
	}

	/// <summary>
	/// A value of 0 makes the step infinite, so the fade completes in one frame.
	/// </summary>
	public float TransitionTime = 0.25f;

	private CanvasGroup canvasGroup;

	private bool to_fade;
}
