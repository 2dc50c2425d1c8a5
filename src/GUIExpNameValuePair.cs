using TMPro;
using DG.Tweening;
using UnityEngine;

// Token: 0x02000057 RID: 87
public class GUIExpNameValuePair : MonoBehaviour
{
	// Token: 0x1700000F RID: 15
	// (get) Token: 0x060001B5 RID: 437 RVA: 0x000116F6 File Offset: 0x0000F8F6
	public bool Visible
	{
		get
		{
			return this.fader.alpha >= 0.5f;
		}
	}

	// Token: 0x17000010 RID: 16
	// (get) Token: 0x060001B6 RID: 438 RVA: 0x0001170D File Offset: 0x0000F90D
	public bool Active
	{
		get
		{
			return base.gameObject.activeSelf;
		}
	}

	// Token: 0x060001B7 RID: 439 RVA: 0x0001171A File Offset: 0x0000F91A
	public void Toggle(bool active)
	{
		// Alpha is reset on every toggle, so a row always starts invisible and needs FadeIn to
		// show.
		base.gameObject.SetActive(active);
		fader.alpha = 0f;
	}

	// Token: 0x060001B8 RID: 440 RVA: 0x00011737 File Offset: 0x0000F937
	public void FadeIn()
	{
		// Visible reports true once the fade passes alpha 0.5, roughly halfway through the tween.
		fader.DOFade(1f, fadeDuration);
	}

	// Token: 0x060001B9 RID: 441 RVA: 0x0001174F File Offset: 0x0000F94F
	public void SetData(int expValue)
	{
		// The number comes first, then a space, then the localized suffix, for example 120 plus
		// the suffix.
		tmpValue.text = expValue + " " + Localization.Get("ui_xp");
	}

	// Token: 0x0400029E RID: 670
	[SerializeField]
	private CanvasGroup fader;

	// Token: 0x0400029F RID: 671
	[SerializeField]
	private float fadeDuration;

	// Token: 0x040002A0 RID: 672
	[SerializeField]
	private TextMeshProUGUI tmpValue;
}
