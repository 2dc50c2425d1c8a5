/*
 * A preset local rotation paired with the value that IRotableExtensions.Rotate uses to look it up.
 */
using UnityEngine;

[System.Serializable]
public class RotationHeatValue
{
	public Quaternion rotation;
	public float value;
}
