/*
 * Serializable pair of sprites for a key's normal and pressed looks.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public struct InputSpritePack
{
	public Sprite Normal;

	public Sprite Pressed;
}
