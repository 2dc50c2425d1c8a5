/*
 * Serializable transport step: a target point, open and close flags, and a time defaulting to one
 * second.
 */
using UnityEngine;

[System.Serializable]
public class TransportStep
{
	[SerializeField]
	public Transform point;

	[SerializeField]
	public bool ShouldOpen;

	[SerializeField]
	public bool ShouldClose;

	[SerializeField]
	public float time = 1f;
}
