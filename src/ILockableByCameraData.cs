/*
 * Read-only camera-lock settings: an input-blocking flag, a target transform, a lock time and a
 * field of view.
 */
using UnityEngine;

public interface ILockableByCameraData
{
	bool BlockInput { get; }

	Transform DesiredCameraTransform { get; }

	float LockTime { get; }

	float DesiredFOV { get; }
}
