/*
 * Puts the player into an oven-control mode. On entry it locks the oven's activation, highlights
 * the oven's last active interactable and shows the hover. Each Update forwards input to the
 * highlighted interactable and moves the highlight backward or forward on the horizontal rotate
 * axis. On completion the highlight, lock and hover are undone, activation is attempted, and a
 * hidden phone is animated out.
 */
using System;
using Baking;
using Baking.GUI;
using Baking.GUI.PhoneUI;
using Rewired;
using LanleTix;

public class BakingOvenSetupStrategy : BaseContextStrategy
{
    private BakingOvenController OvenController { get; set; }
    private IBakingOvenInteractable CurrentOvenInteractable { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        OvenController = SrcData.GetComponent<BakingOvenController>();
        // Activation stays locked for the whole context and is released in OnComplete just before
        // TryActivate.
        OvenController.ActivaionIsLocked = true;

        CurrentOvenInteractable = OvenController.LastActiveOvenInteractable;
        CurrentOvenInteractable?.SetHighlight(true);
        OvenController.ShowHover();

        Initialize(false);

        return this;
    }

    protected override void Update()
    {
        if (!CanExecuteContext()) return;

        // Input goes to the highlighted interactable before any switch, so it acts on the one
        // highlighted at the start of the frame.
        CurrentOvenInteractable?.HandleInput();

        // The result of this call is unused; the two checks below query each half of the axis
        // separately.
        Game.Input.StrategyRotateHorizontal.GetButtonDown(AxisRange.Full, true, "DLC_CC_UI_switchcontrolls");

        // Negative selects the previous interactable and positive the next; the old highlight is
        // turned off before the new one is turned on, so only the current one stays lit.
        if (Game.Input.StrategyRotateHorizontal.GetButtonDown(AxisRange.Negative))
        {
            CurrentOvenInteractable?.SetHighlight(false);
            CurrentOvenInteractable = OvenController.GetPreviousInteractable(CurrentOvenInteractable);
            CurrentOvenInteractable?.SetHighlight(true);
        }
        else if (Game.Input.StrategyRotateHorizontal.GetButtonDown(AxisRange.Positive))
        {
            CurrentOvenInteractable?.SetHighlight(false);
            CurrentOvenInteractable = OvenController.GetNextInteractable(CurrentOvenInteractable);
            CurrentOvenInteractable?.SetHighlight(true);
        }
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        CurrentOvenInteractable?.SetHighlight(false);
        OvenController.ActivaionIsLocked = false;
        OvenController.HideHover();
        OvenController.TryActivate();

        // Only a phone in the Hidden state is animated; other states are left as they are.
        if (PhoneController.Me.IsNotNull() && PhoneController.Me.State == PhoneController.PhoneState.Hidden)
        {
            PhoneController.Me.AnimateHiddenToAny();
        }
    }
}
