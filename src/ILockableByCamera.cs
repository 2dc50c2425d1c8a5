/*
 * Exposes, through one read-only property, the camera-lock data that an object supplies.
 */
using UnityEngine;

public interface ILockableByCamera
{
	ILockableByCameraData LockableComponent { get; }
}
