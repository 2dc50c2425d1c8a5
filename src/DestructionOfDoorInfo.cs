/*
 * Serializable record of a position, rotation, scale and a text string.
 */
using System;
using UnityEngine;

[Serializable]
public class DestructionOfDoorInfo
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;
    public string text;
}
