/*
 * A hand-held blending tool: while it is in the player's hand, the special-action button starts or
 * stops the blades. StartBlend and StopBlend ease bladesCurrentSpeed toward bladesSpeed or 0 over
 * bladesStartTime, and they swap the 3D sounds attached to the tool. Update turns the blades by
 * that speed every frame, so they keep spinning down after the tool is released. OnDrop and
 * OnMoveEnd work as a pair: a drop sets a flag, and the move that ends the drop then tilts the
 * tool.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;

using UnityEngine;

public class Blender : MovableTool, IProductPartMixer
{
    [SerializeField]
    private float workingSoundDelay;

    public bool active;
    public MixerBlades blades;
    public float bladesSpeed;
    public float bladesStartTime;
    private Quaternion myStartRotarion;
    public LayerMask rayNonIgnoreLayer;
    public LayerMask raySpawnLayer;

    [SerializeField]
    private string turnOnSound = "";
    [SerializeField]
    private string turnOffSound = "Blender_End";
    [SerializeField]
    private string workingSound = "Hand_Blender";
    [SerializeField]
    private string workingSoundVariation = "SFX_Hand_Blender_LOOP";

    /// <summary>
    /// Set by OnDrop and cleared by OnMoveEnd, so the tilt only happens at the end of a drop and
    /// not after other moves.
    /// </summary>
    private bool isDroping;

    /// <summary>
    /// Exposes the on/off state through IProductPartMixer.
    /// </summary>
    public bool MixActive => active;

    /// <summary>
    /// These are degrees per frame, not per second, because Update passes the value straight to
    /// Rotate. The blend tweens are the only code that changes it.
    /// </summary>
    private float bladesCurrentSpeed;

    public override void Awake()
    {
        base.Awake();
        myStartRotarion = transform.rotation;
        Game.SaveLoadManager.RegisterToSave(this);
    }

    public override void Update()
    {
        if (GameManager.Paused)
        {
            return;
        }

        base.Update();

        // The else-if means one frame can either start or stop the blender, never both.
        if (Game.KitchenServices.KitchenInput.IsInPlayerHand(this))
        {
            if (!active && Game.Input.SpecialAction.GetButtonDown(true, "tut_blenderOn"))
            {
                StartBlend();
            }
            else if (active && Game.Input.SpecialAction.GetButtonDown(true, "tut_blenderOff"))
            {
                StopBlend();
            }
        }

        if (blades == null || blades.gameObject == null)
            return;

        blades.transform.Rotate(Vector3.forward, bladesCurrentSpeed, Space.Self);
        // Vibration only runs while the blender is on and is the player's active movable. Strength
        // is 0.5 while the blades cut something and 0 otherwise, with a duration of 0.4.
        if (active && Player.Me.ActiveMovable == this)
        {
            Game.KitchenServices.KitchenInput.ForceFeedbackVibration(blades.CutsStuff ? 0.5f : 0f, 0.4f);
        }
    }

    public void StartBlend()
    {
        active = true;
        // The tween starts from the current speed, so switching on again during a spin-down ramps
        // up from that speed, not from zero.
        DOTween.To(x =>
        {
            bladesCurrentSpeed = x;
        }, bladesCurrentSpeed, bladesSpeed, bladesStartTime);
        // Clearing this transform's sounds first stops an earlier loop or off sound from
        // overlapping the new start sounds.
        MasterAudio.StopAllSoundsOfTransform(transform);
        MasterAudio.PlaySound3DFollowTransform(turnOnSound, transform);
        MasterAudio.PlaySound3DFollowTransform("Light_Switch_Up_Click", transform);
        // With no working sound there is no loop. The variation overload is used only when a
        // variation name is set.
        if (string.IsNullOrEmpty(workingSound)) return;
        if (string.IsNullOrEmpty(workingSoundVariation))
            MasterAudio.PlaySound3DFollowTransform(workingSound, transform, 1f, null, workingSoundDelay);
        else
            MasterAudio.PlaySound3DFollowTransform(workingSound, transform, 1f, null, workingSoundDelay, workingSoundVariation);
    }

    public void StopBlend()
    {
        active = false;
        DOTween.To(x =>
        {
            bladesCurrentSpeed = x;
        }, bladesCurrentSpeed, 0f, bladesStartTime);
        // This stops the working loop before the click and off sounds play.
        MasterAudio.StopAllSoundsOfTransform(transform);
        MasterAudio.PlaySound3DFollowTransform("Light_Switch_Down_Click", transform);
        MasterAudio.PlaySound3DFollowTransform(turnOffSound, transform);
    }

    public override void OnLeftClick()
    {
        base.OnLeftClick();
    }

    public override SpawnPoint OnDrop(SpawnPoint where)
    {
        isDroping = true;
        return base.OnDrop(where);
    }

    public override void OnMoveEnd(SpawnPoint to, Vector3 offset)
    {
        base.OnMoveEnd(to, offset);

        if (isDroping)
        {
            isDroping = false;

            // On a drop the tool is tilted 45 degrees around the camera's right axis. The y value
            // keeps the current yaw in degrees.
            Vector3 rot = Camera.main.transform.right * 45f;
            rot.y = -transform.localEulerAngles.y;
            transform.DOLocalRotate(-rot, 0.3f);
        }
    }
}
