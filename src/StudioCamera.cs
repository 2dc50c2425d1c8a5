/*
 * Turns a studio camera's head toward the player each frame while the camera is not broken. It
 * holds still for a cooldown after each health change.
 */
using UnityEngine;

public class StudioCamera : StudioAccessories
{
    [Header("Camera"), Header("Bind"), SerializeField] private Transform camera;
    [Header("Setting"),SerializeField] private float cooldownToFollowPlayer;
    [SerializeField, Range(0, 1)] private float percentHpFallowToStopFallowPlayer;
    [SerializeField] private float timeLerp;

    private float cooldown;
    /// <summary>
    /// Counts as working while the health percent is at or above the threshold, or while the light
    /// part has not come off.
    /// </summary>
    public bool IsNotBroken => PercentHpValue >= percentHpFallowToStopFallowPlayer || !lightPart.isSaperate;
    private Quaternion cameraRotation;

    public override void Awake()
    {
        base.Awake();
        cameraRotation = camera.transform.localRotation;
    }

    public override void ReturnToStart()
    {
        camera.transform.localRotation = cameraRotation;
        base.ReturnToStart();
    }

    private void LateUpdate()
    {
        if (IsNotBroken && Player.Me != null && Time.time > cooldown)
        {
            var dir = (Player.Me.transform.position - transform.position).normalized;
            // The yaw comes from the direction's x and z, so a player straight along +x gives 90
            // degrees, and it is applied around the local forward axis. A lerp factor of one
            // frame's smoothed delta eases the head toward the target.
            var targetAngle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
            camera.transform.localRotation = Quaternion.Lerp(camera.transform.localRotation, Quaternion.AngleAxis(targetAngle, Vector3.forward), Time.smoothDeltaTime);
        }
    }

    public override void OnHpChange()
    {
        base.OnHpChange();
        cooldown = Time.time + cooldownToFollowPlayer;
    }

    protected override void LightPartOnOnDetached()
    {
        base.LightPartOnOnDetached();
        PelneLorManager.Me.CameraDestroy();
    }
}
