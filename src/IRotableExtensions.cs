/*
 * Extension helpers that set a transform's local rotation from a rotable's list of preset angles
 * and keep its CurrentRotationIndex in step. A preset can be chosen by index, by heat value, or by
 * stepping forward and back.
 */
using System.Linq;
using UnityEngine;

public static class IRotableExtensions {
	/// <summary>
	/// X maps to right and Y maps to up; any other value falls through to forward.
	/// </summary>
	public static Vector3 GetVector3RotationAxis(this RotationAxis rotationAxis) {
		if (rotationAxis == RotationAxis.X)
			return Vector3.right;
		if (rotationAxis == RotationAxis.Y)
			return Vector3.up;
		return Vector3.forward;
	}

	public static void RotateToStart(this IRotableCustomAngles rotable, Transform transform) {
		transform.localRotation = rotable.StartingRotation;
		rotable.CurrentRotationIndex = 0;
	}

	public static void Rotate(this IRotableCustomAngles rotable, Transform transform, int modeIndex) {
		// An index equal to or beyond Angles.Count is ignored and leaves both rotation and index
		// unchanged.
		if (rotable.Angles.Count > modeIndex) {
			transform.localRotation = rotable.Angles[modeIndex].rotation;
			rotable.CurrentRotationIndex = modeIndex;
		}
	}

	public static void Rotate(this IRotableCustomAngles rotable, Transform transform, float modeValue) {
		// Matches by exact float equality and takes the first preset with that value; if nothing
		// matches, nothing changes.
		RotationHeatValue angle = rotable.Angles.FirstOrDefault(angle2 => angle2.value == modeValue);

		if (angle != null) {
			transform.localRotation = angle.rotation;
			rotable.CurrentRotationIndex = rotable.Angles.IndexOf(angle);
		}
	}

	public static void Rotate(this IRotableCustomAngles rotable, Transform transform, bool next = true) {
		// Steps with wrap-around: with 3 angles, next from index 2 gives 0 and previous from index
		// 0 gives 2. Angles must not be empty, because the list is indexed unconditionally.
		int index = 0;

		if (next && rotable.CurrentRotationIndex < rotable.Angles.Count - 1)
			index = rotable.CurrentRotationIndex + 1;
		else if (!next) {
			if (rotable.CurrentRotationIndex > 0)
				index = rotable.CurrentRotationIndex - 1;
			else
				index = rotable.Angles.Count - 1;
		}
		transform.localRotation = rotable.Angles[index].rotation;
		rotable.CurrentRotationIndex = index;
	}
}
