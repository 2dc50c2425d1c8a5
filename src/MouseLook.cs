using System;
using UnityEngine;

/// <summary>
/// First-person look: mouse X turns the character, mouse Y tilts the camera within the pitch
/// limits; with smooth on, both ease toward their targets over smoothTime.
/// </summary>
[Serializable]
public class MouseLook
{
    public float XSensitivity = 2f;
    public float YSensitivity = 2f;
    public float MinimumX = -90f;
    public float MaximumX = 90f;
    public bool smooth;
    public float smoothTime = 5f;

    private Quaternion characterTargetRot;
    private Quaternion cameraTargetRot;

    public void Init(Transform character, Transform camera, bool cursor = false)
    {
        characterTargetRot = character.localRotation;
        cameraTargetRot = camera.localRotation;
        Cursor.visible = cursor;
        Cursor.lockState = cursor ? CursorLockMode.None : CursorLockMode.Locked;
    }

    public void LookRotation(Transform character, Transform camera)
    {
        float yRot = Input.GetAxis("Mouse X") * XSensitivity;
        float xRot = Input.GetAxis("Mouse Y") * YSensitivity;
        characterTargetRot *= Quaternion.Euler(0f, yRot, 0f);
        cameraTargetRot = ClampRotationAroundXAxis(cameraTargetRot * Quaternion.Euler(-xRot, 0f, 0f));
        Apply(character, camera);
    }

    /// <summary>
    /// Sets the camera's pitch to x and the character's yaw to y, in degrees.
    /// </summary>
    public void RotatePlayer(float x, float y)
    {
        characterTargetRot = Quaternion.Euler(0f, y, 0f);
        cameraTargetRot = ClampRotationAroundXAxis(Quaternion.Euler(x, 0f, 0f));
    }

    private void Apply(Transform character, Transform camera)
    {
        if (smooth)
        {
            character.localRotation = Quaternion.Slerp(character.localRotation, characterTargetRot, smoothTime * Time.deltaTime);
            camera.localRotation = Quaternion.Slerp(camera.localRotation, cameraTargetRot, smoothTime * Time.deltaTime);
        }
        else
        {
            character.localRotation = characterTargetRot;
            camera.localRotation = cameraTargetRot;
        }
    }

    private Quaternion ClampRotationAroundXAxis(Quaternion q)
    {
        float angleX = Mathf.DeltaAngle(0f, q.eulerAngles.x);
        return Quaternion.Euler(Mathf.Clamp(angleX, MinimumX, MaximumX), 0f, 0f);
    }
}
