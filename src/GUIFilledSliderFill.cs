/*
 * Sets the image's fill amount to the slider's normalized value; for example, min 0, max 10 and
 * value 2.5 give 0.25. Equal min and max divide by zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIFilledSliderFill : MonoBehaviour
{
	private void Awake()
	{
		this.slider = base.GetComponentInParent<Slider>();
		this.image = base.GetComponent<Image>();
	}

	private void Update()
	{
		if (this.slider != null && this.image != null)
		{
			this.image.fillAmount = (this.slider.value - this.slider.minValue) / (this.slider.maxValue - this.slider.minValue);
		}
	}

	private Slider slider;

	private Image image;
}
