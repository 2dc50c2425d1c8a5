/*
 * Fades a tooltip's CanvasGroup toward fully shown or fully hidden every frame according to
 * Visible, using unscaled time so the fade still runs when the time scale is slowed or zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI
{
	public class AppButtonTooltip : MonoBehaviour
	{
		[SerializeField] private GameObject root;

		[SerializeField] private Text appNameText;

		[SerializeField] private float fadeSpeed = 1f;

		[SerializeField] private CanvasGroup fadeController;

		public bool Visible { get; private set; }

		public void SetVisible(bool visible)
		{
			Visible = visible;
		}

		public void SetText(string text)
		{
			appNameText.text = text;
		}

		private void Update()
		{
			float fadeDirection = (Visible ? 1 : (-1));
			// At fadeSpeed 1 a full fade takes one second; Clamp01 holds alpha at 0 or 1 once the
			// target is reached.
			fadeController.alpha = Mathf.Clamp01(fadeController.alpha + fadeDirection * Time.unscaledDeltaTime * fadeSpeed);
		}
	}
}
