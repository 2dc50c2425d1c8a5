/*
 * Pairs switches with sound group names. Switching on plays the group in 3D at a shared transform,
 * and switching off fades it out. At a fixed interval it checks each group and switches off any
 * paired button whose sound is no longer playing, so a button is released once its sound ends.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

[System.Serializable]
public class ControlSurfaceAudioReaction
{
    public Switch switchButton;
    public string audioName;
}
public class ControlSurfaceAudio : MonoBehaviour
{
    [SerializeField] private float audioFadeOutTime;
    [SerializeField] private float switchOffCheckSecondsInterval;
    [SerializeField] private Transform audioSource;
    [SerializeField] private List<ControlSurfaceAudioReaction> audioReaction;
    private float CurrentTimer { get; set; }
    protected virtual void Start()
    {
        foreach (ControlSurfaceAudioReaction audioReaction in this.audioReaction)
        {
            if(audioReaction.switchButton != null)
            {
                // The lambdas capture the loop variable, which shadows the audioReaction field, so
                // each handler uses its own entry's switch and sound name.
                audioReaction.switchButton.OnSwitchOn += () => MasterAudio.PlaySound3DAtTransform(audioReaction.audioName, audioSource);
                audioReaction.switchButton.OnSwitchOff += () => MasterAudio.FadeOutSoundGroupOfTransform(audioSource, audioReaction.audioName, audioFadeOutTime);
            }
        }
    }

    protected virtual void Update()
    {
        // Unscaled time keeps the check running when the time scale is zero. With an interval of
        // 0.5 s at 60 fps, the check runs about every 31 frames, after which the timer restarts
        // from zero.
        if(CurrentTimer < switchOffCheckSecondsInterval)
        {
            CurrentTimer += Time.unscaledDeltaTime;
        }
        else
        {
            CurrentTimer = 0;
            TrySwitchOffByEndOfSounds();
        }
    }

    private void TrySwitchOffByEndOfSounds()
    {
        foreach(ControlSurfaceAudioReaction reactionInfo in audioReaction)
        {
            if(reactionInfo.switchButton != null)
            {
                if(!MasterAudio.IsTransformPlayingSoundGroup(reactionInfo.audioName, audioSource))
                {
                    reactionInfo.switchButton.SwitchOff();
                }
            }
        }
    }
}
