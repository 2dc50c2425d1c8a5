/*
 * Exposes, read-only, the rotation an object started with.
 */
using UnityEngine;

public interface IRotable
{
	Quaternion StartingRotation { get; }
}
