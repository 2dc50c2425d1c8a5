/*
 * Completes the pastry checkout tutorial by three routes. The first is closing photo mode after
 * the preceding tutorial is already complete. The second is a real-time delay after the baking
 * service reports that the preceding tutorial completed. The third is clicking a bounds spawn
 * point that holds a movable. Publishing the photo of the day completes its own trigger.
 */
using Baking;
using UnityEngine;

public class BakingPastryFlowTutorialTracker : BaseBakingTutorialTracker
{
    [SerializeField] 
    private BakingTutorialTriggerData pastryCheckoutTrigger;
    [SerializeField] 
    private BakingTutorialTriggerData pastryCheckoutPrecedingTrigger;
    [SerializeField] 
    private BakingTutorialTriggerData photoOfTheDayPublishedTrigger;
    [SerializeField] 
    private float secondsDelayToCompleteAfterPrecedingShown = 2*60;

    protected override void AttachToEvents()
    {
        base.AttachToEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.OthersEvents.PhotomodeClosed += HandleOnPhotomodeClosed;
            bakingService.OthersEvents.TutorialCompleted += HandleOnTutorialCompleted;
            bakingService.OthersEvents.BoundsSpawnpointClicked += HandleOnBoundsSpawnpointClicked;
            bakingService.OthersEvents.PhotoOfTheDayPublished += HandleOnPhotoOfTheDayPublished;
        }
    }

    protected override void DetachFromEvents()
    {
        base.DetachFromEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.OthersEvents.PhotomodeClosed -= HandleOnPhotomodeClosed;
            bakingService.OthersEvents.TutorialCompleted -= HandleOnTutorialCompleted;
            bakingService.OthersEvents.BoundsSpawnpointClicked -= HandleOnBoundsSpawnpointClicked;
            bakingService.OthersEvents.PhotoOfTheDayPublished -= HandleOnPhotoOfTheDayPublished;
        }
    }

    private void HandleOnPhotomodeClosed()
    {
        // Closing photo mode before the preceding tutorial is complete does nothing here.
        if (IsTutorialCompleted(pastryCheckoutPrecedingTrigger.TutorialID))
        {
            CompleteTutorial(pastryCheckoutTrigger);
        }
    }

    private void HandleOnTutorialCompleted(string tutorialID)
    {
        if (tutorialID == pastryCheckoutPrecedingTrigger.TutorialID)
        {
            // The delay is scheduled on Game.Coroutines rather than on this component. With the
            // default value, the checkout trigger completes 120 real seconds after the preceding
            // tutorial's completion event.
            Game.Coroutines.StartWaitForSecondsRealtime(() =>
            {
                CompleteTutorial(pastryCheckoutTrigger);
            }, secondsDelayToCompleteAfterPrecedingShown);
        }
    }

    private void HandleOnBoundsSpawnpointClicked(IMovable movable)
    {
        // A click on an empty spawn point, where movable is null, does not count.
        if (movable != null)
        {
            CompleteTutorial(pastryCheckoutTrigger);
        }
    }

    private void HandleOnPhotoOfTheDayPublished()
    {
        CompleteTutorial(photoOfTheDayPublishedTrigger);
    }
}
