/*
 * Drives a ceiling fan's blades and light from two Switch components and an optional destructible
 * part. Blade speed comes from an input value that rises by deltaTime while the blades switch is
 * on and falls while it is off. That value is clamped and mapped through an animation curve to
 * degrees per frame. The light is re-evaluated on light-switch events, on destructible state
 * changes and on HP changes, and a destroyed fan always forces it off. The blades switch events
 * only drive sounds, because Update reads the switch Mode directly.
 */
using DarkTonic.MasterAudio;

using UnityEngine;

public class CeilingFan : MonoBehaviour
{
    [SerializeField]
    private int globalID;
    [SerializeField]
    private Transform bladesParent;
    [SerializeField]
    private Switch turnOnLightSwitch;
    [SerializeField]
    private Switch turnOnBladesSwitch;
    [SerializeField]
    private LightSwitch lightSwitch;
    [SerializeField]
    private DestructibleBase fanDestructibleBase;
    [SerializeField]
    private AnimationCurve bladesRotationCurve;

    [SerializeField]
    private string turnOnSound;
    [SerializeField]
    private string turnOffSound;
    [SerializeField]
    private string workingSound;
    [SerializeField]
    private float workingSoundStartDelay;


    private float CurrentBladesRotationInput{ get; set; }
    /// <summary>
    /// Any Mode above 0 counts as on.
    /// </summary>
    private bool LightIsSetOn => turnOnLightSwitch.Mode > 0;
    private bool BladesAreSetOn => turnOnBladesSwitch.Mode > 0;
    private float BladesRotationInputMultiplier{ get; set; }
    private float BladesRotationCurveMaximumInput { get; set; }

    protected virtual void Start()
    {
        var bladesRotationCurveKeyframes = bladesRotationCurve.keys;
        // The ramp tops out at the time of the curve's last key. For example, with the last key at
        // 3, the input takes 3 seconds to climb from 0 to full and 3 seconds to fall back. The
        // curve needs at least one key.
        BladesRotationCurveMaximumInput = bladesRotationCurveKeyframes[bladesRotationCurveKeyframes.Length - 1].time;

        if (fanDestructibleBase != null)
        {
            fanDestructibleBase.onStateChange += HandleOnDestructibleStateChange;
            fanDestructibleBase.OnHpChange += HandleOnDestructibleHpChange;
        }

        if (turnOnLightSwitch != null)
        {
            turnOnLightSwitch.OnSwitchOn += UpdateLightState;
            turnOnLightSwitch.OnSwitchOff += UpdateLightState;

            // Brings the light in line with the switch's starting position.
            UpdateLightState();
        }

        if (turnOnBladesSwitch != null)
        {
            turnOnBladesSwitch.OnSwitchOn += TurnOnSound;
            turnOnBladesSwitch.OnSwitchOff += TurnOffSound;
        }
    }

    protected virtual void OnDestroy()
    {
        if (fanDestructibleBase != null)
        {
            fanDestructibleBase.onStateChange -= HandleOnDestructibleStateChange;
            fanDestructibleBase.OnHpChange -= HandleOnDestructibleHpChange;
        }

        if (turnOnLightSwitch != null)
        {
            turnOnLightSwitch.OnSwitchOn -= UpdateLightState;
            turnOnLightSwitch.OnSwitchOff -= UpdateLightState;
        }
    }

    protected virtual void Update()
    {
        // A destroyed fan skips all blade updates, so the blades freeze where they are.
        if (fanDestructibleBase != null && fanDestructibleBase.actualState == DestructibleBase.States.destroyed)
            return;

        // Example with a maximum of 2: switching on at an input of 0.5 reaches 2 after 1.5 seconds
        // and stays there. Switching off then counts down to 0.
        float multiplier = BladesAreSetOn ? 1f : -1f;

        CurrentBladesRotationInput += Time.deltaTime * multiplier;
        CurrentBladesRotationInput = Mathf.Clamp(CurrentBladesRotationInput, 0f, BladesRotationCurveMaximumInput);

        // The curve value is applied per frame and multiplied by timeScale, so a time scale of 0
        // stops the blades.
        bladesParent.transform.Rotate(Vector3.up, bladesRotationCurve.Evaluate(CurrentBladesRotationInput) * Time.timeScale, Space.Self);
    }

    private void HandleOnDestructibleStateChange( DestructibleBase.States current, DestructibleBase.States previous )
    {
        // Uses the new state passed with the event rather than reading it back from the
        // destructible.
        UpdateLightState(current);
    }

    private void HandleOnDestructibleHpChange()
    {
        UpdateLightState();
    }

    private void UpdateLightState()
    {
        // Without a destructible, unspecificed is passed, which never matches destroyed.
        var fanDestructibleState = fanDestructibleBase != null ? fanDestructibleBase.ActualState : DestructibleBase.States.unspecificed;
        UpdateLightState(fanDestructibleState);
    }

    private void UpdateLightState( DestructibleBase.States fanDestructibleState )
    {
        // Destruction takes precedence over the light switch position.
        if (fanDestructibleBase != null && fanDestructibleState == DestructibleBase.States.destroyed)
        {
            lightSwitch.Sw_OnSwitchOff();
            return;
        }

        if (LightIsSetOn)
            lightSwitch.Sw_OnSwitchOn();
        else
            lightSwitch.Sw_OnSwitchOff();
    }

    private void TurnOnSound()
    {
        MasterAudio.PlaySound3DFollowTransform(turnOnSound, transform);
        MasterAudio.PlaySound3DFollowTransform(workingSound, transform, 1f, null, workingSoundStartDelay);
    }

    private void TurnOffSound()
    {
        MasterAudio.PlaySound3DFollowTransform(turnOffSound, transform);
        // The turn-on group is stopped as well, in case it is still playing when the fan is
        // switched off.
        MasterAudio.StopSoundGroupOfTransform(transform, turnOnSound);
        MasterAudio.StopSoundGroupOfTransform(transform, workingSound);
    }
}
