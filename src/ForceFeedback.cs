/*
 * Drives rumble on the first XInput gamepad, capping each motor strength at 1 before sending it.
 * Impulse starts a coroutine that reapplies the strength every frame until an unscaled-time
 * deadline. Each impulse takes a new ID, and a newer impulse replaces currentVibrationID, which
 * ends the older loop early. Only the newest impulse switches the motors off.
 */
using XInputDotNetPure;
using System.Collections;
using UnityEngine;

public class ForceFeedback
{
    int lastVibrationID = 0, currentVibrationID = 0;

    public void Vibration(float force)
    {
        Vibration(force, force);
    }

    public void Vibration(float heavy, float light)
    {
        // Only the upper bound is capped, so negative values are passed through unchanged.
        SetXInputVibration(heavy > 1f ? 1f : heavy, light > 1f ? 1f : light);
    }

    void SetXInputVibration(float heavy, float light)
    {
        GamePad.SetVibration(PlayerIndex.One, heavy, light);
    }

    public void Impulse(float heavy, float light, float time)
    {
        Game.Coroutines.StartCoroutine(VibrateForTime(heavy, light, time));
    }

    public void Impulse(float force, float time)
    {
        Impulse(force, force, time);
    }

    IEnumerator VibrateForTime(float heavy, float light, float time)
    {
        float endTime = Time.unscaledTime + time;
        int id = ++lastVibrationID;
        currentVibrationID = id;

        while (Time.unscaledTime < endTime && currentVibrationID == id)
        {
            Vibration(heavy, light);
            yield return null;
        }

        if (currentVibrationID == id)
        {
            Vibration(0);
        }
    }
}
