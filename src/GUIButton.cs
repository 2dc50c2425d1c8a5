/*
 * Holds a UI button whose image sprite is replaced from a sprite pack's normal sprite.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GUIButton
{
	public Button button;

	public void SwapSprites(GUIButtonSpritePack sp)
	{
		button.image.sprite = sp.normal;
	}
}
