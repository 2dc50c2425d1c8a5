/*
 * Completes the opening tutorials: the end of the scripted scene flow, the first smartphone use,
 * and the first opening of its recipes and hashtags apps. Each handler simply forwards its trigger
 * to the base CompleteTutorial, which decides whether anything is shown.
 */
#region

using Baking;
using UnityEngine;

#endregion

public class IntroductionBakingTutorialTracker : BaseBakingTutorialTracker
{
    #region Inspector

    [SerializeField] private BakingTutorialTriggerData sceneFlowTutorialFinishedTrigger;
    [SerializeField] private BakingTutorialTriggerData smartphoneFirstUsageTrigger;
    [SerializeField] private BakingTutorialTriggerData smartphoneRecipesAppFirstUsageTrigger;
    [SerializeField] private BakingTutorialTriggerData smartphoneHashtagsAppFirstUsageTrigger;

    #endregion

    #region Methods

    protected override void AttachToEvents()
    {
        base.AttachToEvents();

        // BakingSceneTutorialFlow.Me is used without a null check here and in DetachFromEvents, so
        // that instance must already exist when Start runs and still exist at OnDestroy.
        BakingSceneTutorialFlow.Me.Finished += HandleOnSceneFlowFinished;

        // The smartphone events are only attached when BakingService is registered; the scene flow
        // subscription above does not depend on it.
        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.SmartphoneEvents.SmartphoneUsed += HandleOnSmartphoneUsed;
            bakingService.SmartphoneEvents.SmartphoneRecipesApplicationOpened +=
                HandleOnSmartphoneRecipesApplicationOpened;
            bakingService.SmartphoneEvents.SmartphoneHashtagsApplicationOpened +=
                HandleOnSmartphoneHashtagsApplicationOpened;
        }
    }

    protected override void DetachFromEvents()
    {
        base.DetachFromEvents();

        BakingSceneTutorialFlow.Me.Finished -= HandleOnSceneFlowFinished;

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.SmartphoneEvents.SmartphoneUsed -= HandleOnSmartphoneUsed;
            bakingService.SmartphoneEvents.SmartphoneRecipesApplicationOpened -=
                HandleOnSmartphoneRecipesApplicationOpened;
            bakingService.SmartphoneEvents.SmartphoneHashtagsApplicationOpened -=
                HandleOnSmartphoneHashtagsApplicationOpened;
        }
    }

    private void HandleOnSceneFlowFinished()
    {
        // No condition is checked: every Finished event is forwarded, and CompleteTutorial does
        // nothing once this tutorial is stored as completed.
        CompleteTutorial(sceneFlowTutorialFinishedTrigger);
    }

    private void HandleOnSmartphoneUsed()
    {
        CompleteTutorial(smartphoneFirstUsageTrigger);
    }

    private void HandleOnSmartphoneRecipesApplicationOpened()
    {
        CompleteTutorial(smartphoneRecipesAppFirstUsageTrigger);
    }

    private void HandleOnSmartphoneHashtagsApplicationOpened()
    {
        CompleteTutorial(smartphoneHashtagsAppFirstUsageTrigger);
    }

    #endregion
}
