/*
 * Serializable set of the background, fill and handle sprites a GUISlider swaps in.
 */
using System;
using UnityEngine;

[Serializable]
public class GUISliderSpritePack
{
	public Sprite background;

	public Sprite filled;

	public Sprite handle;
}
