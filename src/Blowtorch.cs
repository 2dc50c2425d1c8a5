/*
 * A hand-held gas torch that the special-action button turns on and off while it is held. TurnOn
 * starts the flame particles and enables the heat trigger object and the light. TurnOff reverses
 * those steps and plays the shut-off sound. ActiveTime counts the seconds since the torch was
 * turned on and is reset to zero every frame while it is off. UpdateSounds reads ActiveTime each
 * frame to play the start sound once and then switch to the running loop.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;

using UnityEngine;

public class Blowtorch : MovableTool
{
    [SerializeField]
    private ParticleSystem _fire;
    [SerializeField]
    private Light _light;
    [SerializeField]
    private HeatTrigger _heatTrigger;

    /// <summary>
    /// Seconds the torch has been on. UpdateSounds uses it to pick the sound stage.
    /// </summary>
    private float ActiveTime;

    /// <summary>
    /// Each sound stage plays once per activation. TurnOff resets both flags so the next activation
    /// plays them again.
    /// </summary>
    private bool isLoopPlayed;

    private bool isBeginPlayed;

    public bool IsActive { get; private set; }

    // ================================================
    // Built-in messages
    // ================================================

    private void Start()
    {
        // TurnOff returns early if the particles are already stopped, and then IsActive just keeps
        // its default of false.
        TurnOff();
    }

    public override void Update()
    {
        if (GameManager.Paused)
        {
            return;
        }

        base.Update();

        if (Game.KitchenServices.KitchenInput.IsInPlayerHand(this))
        {
            if (IsActive && Game.Input.SpecialAction.GetButtonDown(true, "tut_blowtorchOff"))
            {
                TurnOff();
            }
            else if (!IsActive && Game.Input.SpecialAction.GetButtonDown(true, "tut_blowtorchOn"))
            {
                TurnOn();
            }
        }

        if (IsActive)
        {
            ActiveTime += Time.deltaTime;
        }
        else
        {
            ActiveTime = 0F;
        }
        UpdateSounds();
    }

    private void TurnOn()
    {
        // The guard uses the particle state, not IsActive, so a flame that is already playing is
        // not restarted.
        if (_fire.isPlaying)
            return;

        _fire.Play();

        _heatTrigger.gameObject.SetActive(true);

        IsActive = true;
        _light.enabled = true;
    }

    private void TurnOff()
    {
        if (_fire.isStopped)
            return;

        _fire.Stop();

        _heatTrigger.gameObject.SetActive(false);

        IsActive = false;
        _light.enabled = false;


        // The running loop is stopped before the off variation plays.
        MasterAudio.StopAllSoundsOfTransform(transform);
        MasterAudio.PlaySound3DFollowTransformAndForget("Gas_Torch", transform, 1f, null, 0f, "SFX_Gas_Torch_OFF");

        isLoopPlayed = false;
        isBeginPlayed = false;
    }

    private void UpdateSounds()
    {
        // The loop branch is checked first. Example: on the first active frame ActiveTime is about
        // 0.016, so the start sound plays. Once ActiveTime passes 0.25, the start sound is stopped
        // and the loop begins.
        if (ActiveTime > 0.25f && isLoopPlayed == false)
        {
            MasterAudio.StopAllSoundsOfTransform(transform);
            MasterAudio.PlaySound3DFollowTransformAndForget("Gas_Torch", transform, 1f, null, 0f, "SFX_Gas_Torch_Running_LOOP");
            isLoopPlayed = true;
        }
        else if (ActiveTime > 0f && isBeginPlayed == false)
        {
            MasterAudio.PlaySound3DFollowTransformAndForget("Gas_Torch", transform, 1f, null, 0f, "SFX_Gas_Torch_Start_Beginning");
            isBeginPlayed = true;
        }
    }
}
