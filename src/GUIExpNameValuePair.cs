/*
 * Toggle shows or hides the row and resets its CanvasGroup alpha to 0. FadeIn then tweens the
 * alpha to 1 over fadeDuration. Visible becomes true halfway, at alpha 0.5.
 */
using TMPro;
using DG.Tweening;
using UnityEngine;

public class GUIExpNameValuePair : MonoBehaviour
{
	public bool Visible
	{
		get
		{
			return this.fader.alpha >= 0.5f;
		}
	}

	public bool Active
	{
		get
		{
			return base.gameObject.activeSelf;
		}
	}

	public void Toggle(bool active)
	{
		base.gameObject.SetActive(active);
		fader.alpha = 0f;
	}

	public void FadeIn()
	{
		fader.DOFade(1f, fadeDuration);
	}

	public void SetData(int expValue)
	{
		tmpValue.text = expValue + " " + Localization.Get("ui_xp");
	}

	[SerializeField]
	private CanvasGroup fader;

	[SerializeField]
	private float fadeDuration;

	[SerializeField]
	private TextMeshProUGUI tmpValue;
}
