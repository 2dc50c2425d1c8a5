/*
 * Keeps a Scrollbar and the Slider on the same object in step, in either or both directions. The
 * updating flag blocks echo: the first change sets it before writing the other control, so that
 * control's own change event returns at once. LateUpdate then clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[ExecuteInEditMode]
[RequireComponent (typeof (Slider))]
public class ScrollbarToSliderValueTransfer : MonoBehaviour {
	public Scrollbar sourceScrollbar;

	[SerializeField] private bool scrollbarToSlider  = true;
	[SerializeField] private bool sliderToScrollbar = true;

	private Slider targetSlider;
	/// <summary>
	/// Allows at most one transfer per frame; any further change in the same frame, in either
	/// direction, is ignored.
	/// </summary>
	private bool  updating;

	void Start () {
		targetSlider = GetComponent<Slider>();

		// The direction flags are read only here, so changing them after Start has no effect.
		if (sliderToScrollbar) {
			targetSlider.onValueChanged.AddListener(UpdateSourceValue);
		}

		if (scrollbarToSlider) {
			sourceScrollbar.onValueChanged.AddListener(UpdateValue);
		}

		targetSlider.value = sourceScrollbar.value;
	}

	void LateUpdate () {
		updating = false;
	}

	void UpdateValue (float newValue) {
		if (updating) return;

		updating         = true;
		targetSlider.value = newValue;
	}

	void UpdateSourceValue (float newValue) {
		if (updating) return;

		updating           = true;
		sourceScrollbar.value = newValue;
	}
}
