/*
 * Food-processor stand that flips IsRunning and plays start, loop and end sounds, while callers
 * hook OnSwitchOn and OnSwitchOff.
 */
using DarkTonic.MasterAudio;
using System;
using UnityEngine;

public class MixerStand : WorkStand
{
    [Header("MixerStand")]
    public Action OnSwitchOn;
    public Action OnSwitchOff;

    [HideInInspector]
    public bool IsRunning = false;

    public override void Awake()
    {
        base.Awake();
    }

    public void StartBlend()
    {
        // Starting is ignored when already running or when no OnSwitchOn handler is set, so
        // IsRunning stays false without a handler.
        if (IsRunning || OnSwitchOn == null) return;
        IsRunning = true;
        OnSwitchOn();
        MasterAudio.PlaySound3DAtTransformAndForget("Mixer", transform, 1f, null, 0f, "SFX_Foodprocessor_Start", null);
        MasterAudio.PlaySound3DAtTransformAndForget("Mixer", transform, 1f, null, 0f, "SFX_Foodprocessor_Loop", null);
    }

    public void StopBlend()
    {
        if (!IsRunning || OnSwitchOff == null) return;
        IsRunning = false;
        OnSwitchOff();
        // All sounds on this transform stop before the end sound plays, which cuts the loop.
        MasterAudio.StopAllSoundsOfTransform(transform);
        MasterAudio.PlaySound3DAtTransformAndForget("Mixer", transform, 1f, null, 0f, "SFX_Foodprocessor_End", null);
    }
}
