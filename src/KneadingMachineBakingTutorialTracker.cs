/*
 * Completes two kneading machine tutorials from BakingService events: switching the machine on
 * with no tool attached, and a tool breaking. Subscriptions follow the base Start and OnDestroy
 * lifecycle.
 */
#region

using Baking;
using UnityEngine;

#endregion

public class KneadingMachineBakingTutorialTracker : BaseBakingTutorialTracker
{
    #region Inspector

    [SerializeField] private BakingTutorialTriggerData firstTimeTurnOnKneadingMachineWithoutAttachmentTrigger;
    [SerializeField] private BakingTutorialTriggerData kneadingMachineToolBrokenTrigger;

    #endregion

    #region Methods

    protected override void AttachToEvents()
    {
        base.AttachToEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.KneadingMachineEvents.KneadingMachineSwitchClicked += HandleOnKneadingMachineSwitchClicked;
            bakingService.KneadingMachineEvents.KneadingMachineToolBroken += HandleOnKneadingMachineToolBroken;
        }
    }

    protected override void DetachFromEvents()
    {
        base.DetachFromEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.KneadingMachineEvents.KneadingMachineSwitchClicked -= HandleOnKneadingMachineSwitchClicked;
            bakingService.KneadingMachineEvents.KneadingMachineToolBroken -= HandleOnKneadingMachineToolBroken;
        }
    }

    private void HandleOnKneadingMachineSwitchClicked(KneadingMachineStand kneadingMachineStand)
    {
        // Only a switch click with no KneadingMachineTool attached counts; clicks with a tool in
        // place are ignored here.
        if (kneadingMachineStand.KneadingMachineTool == null)
        {
            CompleteTutorial(firstTimeTurnOnKneadingMachineWithoutAttachmentTrigger);
        }
    }

    private void HandleOnKneadingMachineToolBroken(KneadingMachineStand kneadingMachineStand)
    {
        // Every breakage is forwarded; once the tutorial is stored as completed, later breakages
        // change nothing in CompleteTutorial.
        CompleteTutorial(kneadingMachineToolBrokenTrigger);
    }

    #endregion
}
