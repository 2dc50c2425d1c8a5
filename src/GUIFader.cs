using System;
using UnityEngine;

// Token: 0x02000056 RID: 86
[RequireComponent(typeof(CanvasGroup))]
public class GUIFader : MonoBehaviour
{
	// Token: 0x14000001 RID: 1
	// (add) Token: 0x060001B6 RID: 438 RVA: 0x00011804 File Offset: 0x0000FA04
	// (remove) Token: 0x060001B7 RID: 439 RVA: 0x0001183C File Offset: 0x0000FA3C
	public event Action FadedIn;

	// Token: 0x14000002 RID: 2
	// (add) Token: 0x060001B8 RID: 440 RVA: 0x00011874 File Offset: 0x0000FA74
	// (remove) Token: 0x060001B9 RID: 441 RVA: 0x000118AC File Offset: 0x0000FAAC
	public event Action FadedOut;

	// Token: 0x17000011 RID: 17
	// (get) Token: 0x060001BA RID: 442 RVA: 0x000118E1 File Offset: 0x0000FAE1
	// (set) Token: 0x060001BB RID: 443 RVA: 0x000118EE File Offset: 0x0000FAEE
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

	// Token: 0x17000012 RID: 18
	// (get) Token: 0x060001BC RID: 444 RVA: 0x000118FC File Offset: 0x0000FAFC
	// (set) Token: 0x060001BD RID: 445 RVA: 0x00011914 File Offset: 0x0000FB14
	public bool ToFadeOut
	{
		get
		{
			return this.to_fade;
		}
		set
		{
			// A hidden target stops taking input immediately, before the alpha reaches zero.
			this.to_fade = value;
			if (this.canvasGroup != null)
			{
				this.canvasGroup.interactable = !this.to_fade;
				this.canvasGroup.blocksRaycasts = !this.to_fade;
			}
		}
	}

	// Token: 0x060001BE RID: 446 RVA: 0x00011964 File Offset: 0x0000FB64
	private void Awake()
	{
		this.canvasGroup = base.GetComponent<CanvasGroup>();
		// A group that starts fully transparent is treated as already faded out.
		if (this.Alpha == 0f)
		{
			this.ToFadeOut = true;
		}
	}

	// Token: 0x060001BF RID: 447 RVA: 0x00011985 File Offset: 0x0000FB85
	public void Fade(bool fadeIn)
	{
		if (fadeIn)
		{
			this.FadeIn();
			return;
		}
		this.FadeOut();
	}

	// Token: 0x060001C0 RID: 448 RVA: 0x00011996 File Offset: 0x0000FB96
	public void FadeOut()
	{
		this.ToFadeOut = true;
	}

	// Token: 0x060001C1 RID: 449 RVA: 0x0001199F File Offset: 0x0000FB9F
	public void FadeIn()
	{
		this.ToFadeOut = false;
	}

	// Token: 0x060001C2 RID: 450 RVA: 0x000119A8 File Offset: 0x0000FBA8
	public void FadeInstant(bool fadeIn)
	{
		if (fadeIn)
		{
			this.InstantFadeIn();
			return;
		}
		this.InstantFadeOut();
	}

	// Token: 0x060001C3 RID: 451 RVA: 0x000119B9 File Offset: 0x0000FBB9
	public void InstantFadeIn()
	{
		this.Alpha = 1f;
		this.FadeIn();
	}

	// Token: 0x060001C4 RID: 452 RVA: 0x000119CC File Offset: 0x0000FBCC
	public void InstantFadeOut()
	{
		this.Alpha = 0f;
		this.FadeOut();
	}

	// Token: 0x060001C5 RID: 453 RVA: 0x000119E0 File Offset: 0x0000FBE0
	private void Update()
	{
		if (this.Alpha > 0f && this.ToFadeOut)
		{
			// Unscaled time lets fades run while paused; 0.25 s at 60 fps drops alpha by about
			// 0.067 per frame.
			this.Alpha -= Time.unscaledDeltaTime / this.TransitionTime;
			if (this.Alpha > 0f)
			{
				return;
			}
			// Alpha is clamped to exactly 0 before FadedOut fires; it fires once, since the check
			// above then fails.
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
				// Interactable is restored only when the fade in completes, not when it starts.
				this.canvasGroup.interactable = true;
				Action fadedIn = this.FadedIn;
				if (fadedIn != null)
				{
					fadedIn();
				}
			}
		}
	}

	// Token: 0x040002B1 RID: 689
	public float TransitionTime = 0.25f;

	// Token: 0x040002B4 RID: 692
	private CanvasGroup canvasGroup;

	// Token: 0x040002B5 RID: 693
	private bool to_fade;
}
