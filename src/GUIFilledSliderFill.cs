using UnityEngine;
using UnityEngine.UI;

// Token: 0x02000057 RID: 87
public class GUIFilledSliderFill : MonoBehaviour
{
	// Token: 0x060001C7 RID: 455 RVA: 0x00011AC6 File Offset: 0x0000FCC6
	private void Awake()
	{
		this.slider = base.GetComponentInParent<Slider>();
		this.image = base.GetComponent<Image>();
	}

	// Token: 0x060001C8 RID: 456 RVA: 0x00011ADF File Offset: 0x0000FCDF
	private void Update()
	{
		if (this.slider != null && this.image != null)
		{
			// The fill follows the slider's normalized value, for example 5 in a 0 to 10 range
			// gives 0.5.
			this.image.fillAmount = (this.slider.value - this.slider.minValue) / (this.slider.maxValue - this.slider.minValue);
		}
	}

	// Token: 0x040002B9 RID: 697
	private Slider slider;

	// Token: 0x040002BA RID: 698
	private Image image;
}
