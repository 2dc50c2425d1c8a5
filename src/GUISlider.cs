/*
 * Holds a UI slider's background, fill and handle images and swaps all three sprites from a
 * GUISliderSpritePack.
 */
using System;
using UnityEngine.UI;

[Serializable]
public class GUISlider
{
	public Slider slider;

	public Image background;

	public Image fill;

	public Image handle;

	public void SwapSprites(GUISliderSpritePack sp)
	{
		background.sprite = sp.background;
		fill.sprite = sp.filled;
		handle.sprite = sp.handle;
	}
}
