/*
 * Serializable pairing of a key name with its sprite pack.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public struct InputIcon
{
	public string keyName;

	public InputSpritePack keyIcon;
}
