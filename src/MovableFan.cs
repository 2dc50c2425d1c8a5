/*
 * Spins a movable fan's blades with an eased speed. A ramp input rises by elapsed time while the
 * fan is on and falls while it is off. The input is clamped between zero and the time of the
 * curve's last key. The curve value at that input is applied as degrees per second around
 * rotationAxis. While hovered, the special action turns it on or off. TurnOn and TurnOff set the
 * state and start or stop the sound groups on this transform. The save stores the on state and
 * reapplies it after load.
 */
using System;
using DarkTonic.MasterAudio;
using Newtonsoft.Json;
using UnityEngine;

public class MovableFan : DummyMovable
{
    [SerializeField]
    private Transform bladesParent;
    [SerializeField]
    private Vector3 rotationAxis;
    [SerializeField]
    private AnimationCurve bladesRotationCurve;
    [SerializeField]
    private string turnOnSound;
    [SerializeField]
    private string clickButtonSound;
    [SerializeField]
    private string turnOffSound;
    [SerializeField]
    private string workingSound;
    [SerializeField]
    private float workingSoundStartDelay;

    private float CurrentBladesRotationInput { get; set; }
    private float BladesRotationInputMultiplier { get; set; }
    private float BladesRotationCurveMaximumInput { get; set; }

    public bool BladesAreSetOn { get; private set; }


    public override void Start()
    {
        base.Start();
        var curveKeyframes = bladesRotationCurve.keys;
        // The last key's time bounds the ramp; for example, a curve ending at time 2 makes spin-up
        // and spin-down last up to two seconds.
        BladesRotationCurveMaximumInput = curveKeyframes[curveKeyframes.Length - 1].time;
    }

    public override void Update()
    {
        // Example: with the bound at 2, switching on from rest reaches full curve speed after 2
        // seconds; switching off at input 1.5 stops the blades 1.5 seconds later.
        var bladesRotationMultiplierForInput = BladesAreSetOn ? 1 : -1;
        CurrentBladesRotationInput += Time.deltaTime * bladesRotationMultiplierForInput;
        CurrentBladesRotationInput = Mathf.Clamp(CurrentBladesRotationInput, 0, BladesRotationCurveMaximumInput);
        // Rotate takes degrees, so the curve value times deltaTime makes the curve a speed in
        // degrees per second.
        bladesParent.transform.Rotate(rotationAxis, bladesRotationCurve.Evaluate(CurrentBladesRotationInput) * Time.deltaTime, Space.Self);
        if (!BladesAreSetOn && IsHovered && Game.Input.SpecialAction.GetButtonDown(true, "DLC_PIZZA_MOVABLE_FAN_ON"))
        {
            TurnOn();
            // Returning here keeps the same frame from also reading the off button right after
            // turning on.
            return;
        }
        if (BladesAreSetOn && IsHovered && Game.Input.SpecialAction.GetButtonDown(true, "DLC_PIZZA_MOVABLE_FAN_OFF"))
        {
            TurnOff();
        }
    }

    public void TurnOn()
    {
        BladesAreSetOn = true;
        if(!string.IsNullOrEmpty(clickButtonSound))
        {
            MasterAudio.PlaySound3DFollowTransform(clickButtonSound, transform);
        }
        MasterAudio.PlaySound3DFollowTransform(turnOnSound, transform);
        // The working loop begins workingSoundStartDelay seconds after the turn-on sound.
        MasterAudio.PlaySound3DFollowTransform(workingSound, transform, 1f, null, workingSoundStartDelay);
    }

    public void TurnOff()
    {
        BladesAreSetOn = false;
        if (!string.IsNullOrEmpty(clickButtonSound))
        {
            MasterAudio.PlaySound3DFollowTransform(clickButtonSound, transform);
        }
        MasterAudio.PlaySound3DFollowTransform(turnOffSound, transform);
        // Only the turn-on and working groups on this transform are stopped; the turn-off sound
        // keeps playing.
        MasterAudio.StopSoundGroupOfTransform(transform, turnOnSound);
        MasterAudio.StopSoundGroupOfTransform(transform, workingSound);
    }

    public override MovableSave SaveMovable()
    {
        // A blocked save yields null instead of a pack.
        if (SaveIsBlocked)
            return null;
        return new MovableFanSave().Set(this);
    }

    [Serializable]
    public class MovableFanSave : DummySave
    {
        [JsonProperty]
        private bool bladesAreSetOn;

        public override MovableSave Set(IMovable movable)
        {
            var save = base.Set(movable);
            var fan = (MovableFan)movable;
            bladesAreSetOn = fan.BladesAreSetOn;
            return save;
        }

        /// <summary>
        /// After load one of TurnOn or TurnOff always runs, so the matching sounds play; the ramp
        /// input still starts at zero and the blades ease up.
        /// </summary>
        public override IMovable AfterLoadMovable()
        {
            var fan = (MovableFan)base.AfterLoadMovable();
            if (fan != null)
            {
                if (bladesAreSetOn)
                {
                    fan.TurnOn();
                }
                else
                {
                    fan.TurnOff();
                }
            }
            return fan;
        }
    }
}
