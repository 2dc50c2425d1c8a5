/*
 * Animates a clickable button with a press-and-release tween, plays a click sound chosen by its
 * button type and fires a UnityEvent. A left click starts ClickAnimation, which sets underChange,
 * moves the button in along moveAxis (or along local X only, when MovePivot is non-zero), waits
 * Time / 2, moves it back, waits again and clears the flag. Clicks are ignored while underChange
 * or IsLocked is set. While the button is hovered, Update shows a left-click hint chosen by the
 * button type.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class PushButton : Clickable, SoundGenerator
{
    public enum TypeOfPushButton
    {
        MixerOff,
        MixerOn,
        AutomaticCutterAction,
        PizzaSauceMachineButton,
        PizzaCutterMachineButton,
        PizzaSauceEmptyMachineButton,
        PizzaCutterEmptyMachineButton
    }

    [Header("PushButton")]
    [SerializeField]
    private Vector3 moveAxis;
    public float MovePivot = 0;
    private bool underChange;
    /// <summary>
    /// Full press-and-release duration in seconds; each half (move in, move back) takes Time / 2,
    /// so 0.2 gives two 0.1 s tweens.
    /// </summary>
    public float Time = 0.2f;
    public UnityEvent OnClick;

    [SerializeField]
    private TypeOfPushButton currentTypeButton = TypeOfPushButton.MixerOff;

    [SerializeField]
    string customClickSound;

    private bool IsLocked { get; set; }

    /// <summary>
    /// Multipliers for the offset: the press subtracts moveAxis or MovePivot and the release adds
    /// it back, so a full cycle ends where it began.
    /// </summary>
    const int PRESSDIRECTION = -1;
    const int DEPRESSDIRECTION = 1;
    public CanClickHandler CanClick;

    public TypeOfPushButton CurrentTypeButton
    {
        get
        {
            return currentTypeButton;
        }
    }

    protected virtual void Start()
    {
        // The press and release cancel out, so this plays the motion silently and blocks clicks
        // for Time seconds at startup.
        StartCoroutine(ClickAnimation(false));
    }

    protected virtual void Update()
    {
        TryDisplayHint();
    }

    protected virtual void TryDisplayHint()
    {

        if (!IsHovered)
            return;

        switch (currentTypeButton)
        {
            case TypeOfPushButton.AutomaticCutterAction:
                {
                    Game.Input.LeftClick.ShowUIHint("context_13");
                    return;
                }
            case TypeOfPushButton.PizzaSauceMachineButton:
                {
                    Game.Input.LeftClick.ShowUIHint("DLC_PIZZA_SAUCE_MACHINE_START");
                    return;
                }
            case TypeOfPushButton.PizzaSauceEmptyMachineButton:
                {
                    Game.Input.LeftClick.ShowUIHint("DLC_PIZZA_SAUCE_MACHINE_EMPTY");
                    return;
                }
            case TypeOfPushButton.PizzaCutterEmptyMachineButton:
                {
                    Game.Input.LeftClick.ShowUIHint("DLC_PIZZA_CUTTER_MACHINE_EMPTY");
                    return;
                }
            case TypeOfPushButton.PizzaCutterMachineButton:
                {
                    Game.Input.LeftClick.ShowUIHint("DLC_PIZZA_CUTTER_MACHINE_START");
                    return;
                }
            case TypeOfPushButton.MixerOn:
                {
                    Game.Input.LeftClick.ShowUIHint("tut_blenderOn");
                    return;
                }
            case TypeOfPushButton.MixerOff:
                {
                    Game.Input.LeftClick.ShowUIHint("tut_blenderOff");
                    return;
                }
        }

    }

    public void SetIsLocked(bool isLocked)
    {
        IsLocked = isLocked;
    }

    public override void OnLeftClick()
    {
        // underChange stays true for the whole animation, so repeated clicks within Time seconds
        // neither restart the tween nor fire OnClick again.
        if (underChange || IsLocked) 
            return;

        StartCoroutine(ClickAnimation());
        // StartCoroutine runs the coroutine up to its first yield at once, so the sound and the
        // press tween start before these listeners run.
        OnClick.Invoke();
    }

    protected virtual IEnumerator ClickAnimation(bool playSound = true)
    {
        underChange = true;

        if (playSound)
        {
            PlaySound();
        }


        ProcessButtonAnimation(PRESSDIRECTION);

        yield return new WaitForSeconds(Time / 2);

        ProcessButtonAnimation(DEPRESSDIRECTION);

        yield return new WaitForSeconds(Time / 2);

        underChange = false;
    }

    private void ProcessButtonAnimation(int pressDirection)
    {
        if (MovePivot == 0)
        {
            // The target is computed from the current local position, so each half moves relative
            // to wherever the button is at the moment of the call.
            transform.DOLocalMove(transform.localPosition + (moveAxis * pressDirection),Time / 2);
        }
        else
        {
            transform.DOLocalMoveX(transform.localPosition.x + MovePivot * pressDirection , Time / 2);
        }
    }

    public void PlaySound()
    {
        switch (currentTypeButton)
        {
            case TypeOfPushButton.MixerOn:
                {
                    MasterAudio.PlaySound3DAtTransformAndForget("Mixer", transform, 1f, null, 0f, "SFX_Mixer_ON");
                    break;
                }
            case TypeOfPushButton.MixerOff:
                {
                    MasterAudio.PlaySound3DAtTransformAndForget("Mixer", transform, 1f, null, 0f, "SFX_Mixer_OFF");
                    break;
                }
            case TypeOfPushButton.PizzaSauceMachineButton:
                {
                    MasterAudio.PlaySound3DAtTransformAndForget("Mixer", transform, 1f, null, 0f, "SFX_Mixer_OFF");
                    break;
                }
        }


        // Played in addition to any type-based sound; types with no case above play only this one.
        if(!string.IsNullOrEmpty(customClickSound))
        {
            MasterAudio.PlaySound3DAtTransformAndForget(customClickSound, transform);
        }
    }
}
