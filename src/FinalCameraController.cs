/*
 * Orbits a camera around a center point. This transform carries yaw and the camRotationXPoint
 * child carries pitch. Each frame, input is applied and both angles are clamped. The camera then
 * looks at centerPoint, but only while camPoint has at least one child. Set places the rig at
 * given or derived angles through the same clamps.
 */
using UnityEngine;
using LanleTix;

public class FinalCameraController : MonoBehaviour
{
	public Vector2 camPointXClamp;

	public Vector2 camPointYClamp;

	public Transform camPoint;

	public Transform camRotationXPoint;

	public Transform centerPoint;

	public float hMult;

	public float vMult;

	private void Update()
	{
		if (camPoint.childCount <= 0)
		{
			return;
		}
		float yaw = Game.Input.CameraHorizontal.GetAxis() * hMult;
		float pitch = Game.Input.CameraVertical.GetAxis() * vMult;
		base.transform.Rotate(0f, yaw, 0f, Space.Self);
		camRotationXPoint.Rotate(pitch, 0f, 0f, Space.Self);
		Vector3 eulerAngles = base.transform.localRotation.eulerAngles;
		// Yaw is clamped by camPointYClamp and pitch by camPointXClamp. Each Vector2 supplies the
		// two bounds as x and y.
		eulerAngles.y = Utils.ClampAngle(eulerAngles.y, camPointYClamp.x, camPointYClamp.y);
		base.transform.localRotation = Quaternion.Euler(eulerAngles);
		Vector3 pitchEulerAngles = camRotationXPoint.localRotation.eulerAngles;
		pitchEulerAngles.x = Utils.ClampAngle(pitchEulerAngles.x, camPointXClamp.x, camPointXClamp.y);
		camRotationXPoint.localRotation = Quaternion.Euler(pitchEulerAngles);
		camPoint.LookAt(centerPoint);
	}

	public void Set(Transform trans)
	{
		// The target is moved into the parent's local space and flattened to the ground plane. The
		// negated signed angle from Vector3.back becomes the yaw, and the pitch is fixed at 30.
		Vector3 localTarget = base.transform.parent.InverseTransformPoint(trans.position);
		localTarget.y = 0f;
		float yRot = (0f - Utils.AngleBetweenVectorsSigned(localTarget, Vector3.back));
		Set(30f, yRot);
	}

	/// <summary>
	/// Applies absolute angles through the same clamps. The camera is not aimed here; Update aims
	/// it on its next frame.
	/// </summary>
	public void Set(float xRot, float yRot)
	{
		Vector3 eulerAngles = base.transform.localRotation.eulerAngles;
		eulerAngles.y = Utils.ClampAngle(yRot, camPointYClamp.x, camPointYClamp.y);
		base.transform.localRotation = Quaternion.Euler(eulerAngles);
		Vector3 eulerAngles2 = camRotationXPoint.localRotation.eulerAngles;
		eulerAngles2.x = Utils.ClampAngle(xRot, camPointXClamp.x, camPointXClamp.y);
		camRotationXPoint.localRotation = Quaternion.Euler(eulerAngles2);
	}
}
