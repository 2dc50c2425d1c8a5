/*
 * Serializable holder for the sprite a GUIButton shows in its normal state.
 */
using System;
using UnityEngine;

[Serializable]
public class GUIButtonSpritePack
{
	public Sprite normal;
}
