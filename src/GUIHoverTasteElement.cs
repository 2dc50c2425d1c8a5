/*
 * One taste row with a product name, a percentage and a fill bar. Fill sets the content;
 * ShowGradually fades the group in, pauses, then fades the border from the fresh to the standard
 * colour; Hide zeroes the alpha at once. IsBeingShown records which of these was called last.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIHoverTasteElement : MonoBehaviour
{
	[SerializeField]
	private TMP_Text nameText;

	[SerializeField]
	private TMP_Text percentText;

	[SerializeField]
	private RectTransform fillRect;

	[SerializeField]
	private Image icon;

	[SerializeField]
	private CanvasGroup canvasGroup;

	[SerializeField]
	private Image border;

	[SerializeField]
	private Color freshColor;

	[SerializeField]
	private Color standardColor;

	private bool _isBeingShown = true;

	public bool IsBeingShown => _isBeingShown;

	/// <summary>
	/// The percentage is a fraction: 0.125 shows "12.5%" and sets anchorMax.x to 0.125.
	/// </summary>
	public void Fill(int productId, float percentage)
	{
		nameText.text = Localization.Get("product_" + productId);
		percentText.text = (percentage * 100f).ToString("F1") + "%";
		fillRect.anchorMax = new Vector2(percentage, fillRect.anchorMax.y);
		ProductGroup productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(productId);
		// Without a group the previous icon is left unchanged.
		if ((bool)productGroup)
		{
			icon.sprite = productGroup.icon;
			icon.enabled = icon.sprite != null;
		}
	}

	public void Hide()
	{
		canvasGroup.alpha = 0f;
		_isBeingShown = false;
	}

	public void ShowGradually(float time = 0.2f, float finishingTime = 0.5f)
	{
		if (border != null)
		{
			border.color = freshColor;
		}
		// The pause between the fade-in and the border fade is fixed at 0.6 s.
		StartCoroutine(_showGradually(time, 0.6f, finishingTime));
		_isBeingShown = true;
	}

	private IEnumerator _showGradually(float time, float pauseTime, float finishingTime)
	{
		float timeElapsed = 0f;
		while (timeElapsed <= time)
		{
			timeElapsed += Time.deltaTime;
			canvasGroup.alpha = timeElapsed / time;
			yield return null;
		}
		// The loop can stop slightly past its end, so the alpha is forced to exactly 1.
		canvasGroup.alpha = 1f;
		yield return new WaitForSeconds(pauseTime);
		timeElapsed = 0f;
		while (timeElapsed <= finishingTime)
		{
			timeElapsed += Time.deltaTime;
			if (border != null)
			{
				border.color = Color.Lerp(freshColor, standardColor, timeElapsed / finishingTime);
			}
			yield return null;
		}
	}
}
