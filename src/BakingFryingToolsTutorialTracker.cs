/*
 * Completes the deep fryer usage tutorial whenever the baking service reports an interaction with
 * a deep fryer. It subscribes and unsubscribes through the base class attach and detach hooks.
 */
using Baking;
using UnityEngine;

public class BakingFryingToolsTutorialTracker : BaseBakingTutorialTracker
{
    [SerializeField]
    private BakingTutorialTriggerData deepFryerUsageTrigger;

    protected override void AttachToEvents()
    {
        base.AttachToEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.OthersEvents.InteractedWithDeepFryer += HandleOnInteractedWithDeepFryer;
        }
    }

    protected override void DetachFromEvents()
    {
        base.DetachFromEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.OthersEvents.InteractedWithDeepFryer -= HandleOnInteractedWithDeepFryer;
        }
    }

    private void HandleOnInteractedWithDeepFryer()
    {
        CompleteTutorial(deepFryerUsageTrigger);
    }
}
