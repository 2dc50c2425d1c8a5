/*
 * Shared base for the baking tutorial trackers. It subscribes to pick-up and player hand events on
 * Start, unsubscribes on OnDestroy, and gives subclasses CompleteTutorial, which filters a trigger
 * through saved tutorial data and the tutorial configuration before showing it. Subclasses
 * override AttachToEvents and DetachFromEvents, calling base first.
 */
#region

using Baking;
using UnityEngine;

#endregion

public abstract class BaseBakingTutorialTracker : MonoBehaviour
{
    #region Methods

    public bool IsTutorialCompleted(string tutorialID)
    {
        return Game.Services.GetService<BakingService>().Data.BakingTutorialData.IsTutorialCompleted(tutorialID);
    }

    protected virtual void Start()
    {
        AttachToEvents();
    }

    protected virtual void OnDestroy()
    {
        DetachFromEvents();
    }

    protected virtual void AttachToEvents()
    {
        ActionsManager.OnPickUp += HandleOnPickUp;

        // The hand events are only attached if the local player and its hand spawn point exist
        // when Start runs; nothing retries later.
        if (Player.Me != null && Player.Me.HandSpawnPoint != null)
        {
            Player.Me.HandSpawnPoint.MovableRegistered += HandleOnPlayerHandSpawnPointMovableRegistered;
            Player.Me.HandSpawnPoint.MovableUnregistered += HandleOnPlayerHandSpawnPointMovableUnregistered;
            Player.Me.HandSpawnPoint.OnChangePlayerHandMovable += HandleOnChangePlayerHandMovable;
        }
    }

    protected virtual void DetachFromEvents()
    {
        ActionsManager.OnPickUp -= HandleOnPickUp;

        if (Player.Me != null && Player.Me.HandSpawnPoint != null)
        {
            Player.Me.HandSpawnPoint.MovableRegistered -= HandleOnPlayerHandSpawnPointMovableRegistered;
            Player.Me.HandSpawnPoint.MovableUnregistered -= HandleOnPlayerHandSpawnPointMovableUnregistered;
            Player.Me.HandSpawnPoint.OnChangePlayerHandMovable -= HandleOnChangePlayerHandMovable;
        }
    }

    protected virtual void HandleOnPickUp(IMovable movable)
    {
    }

    protected virtual void HandleOnPlayerHandSpawnPointMovableRegistered(IMovable movable)
    {
    }

    protected virtual void HandleOnPlayerHandSpawnPointMovableUnregistered(IMovable movable)
    {
    }

    protected virtual void HandleOnChangePlayerHandMovable(IMovable movable, bool state)
    {
    }

    protected void CompleteTutorial(BakingTutorialTriggerData tutorialTriggerData)
    {
        // A missing service, trigger or configuration ends the call quietly, which also keeps
        // TutorialID from reading a null configuration.
        if (!Game.Services.TryGetService(out BakingService bakingService) || tutorialTriggerData == null ||
            tutorialTriggerData.TutorialConfigurationData == null)
        {
            return;
        }

        string tutorialID = tutorialTriggerData.TutorialID;

        if (!ShouldCompleteTutorial(tutorialID))
        {
            return;
        }

        // A tutorial seen for the first time gets its saved record created before the lookup, so
        // FindDataForTutorial has an entry to return.
        if (!bakingService.Data.BakingTutorialData.HasDataForTutorial(tutorialID))
        {
            bakingService.Data.BakingTutorialData.AddDataForTutorial(tutorialID);
        }

        var tutorialData = bakingService.Data.BakingTutorialData.FindDataForTutorial(tutorialID);

        if (!tutorialData.Completed)
        {
            // An immediate trigger is marked completed right after being shown. Otherwise
            // completion waits for any of the three callbacks, and until one runs the record stays
            // uncompleted, so a repeat event reaches the show call again.
            if (tutorialTriggerData.IsImmediateTrigger)
            {
                Game.UIFacade.ShowBakingTutorialImmediate(tutorialID);
                tutorialData.SetCompleted();
                return;
            }

            Game.UIFacade.ShowBakingTutorialAvailable(tutorialID, () =>
            {
                tutorialData.SetCompleted();
            }, () =>
            {
                tutorialData.SetCompleted();
            }, () =>
            {
                tutorialData.SetCompleted();
            });
        }
    }

    private bool ShouldCompleteTutorial(string tutorialID)
    {
        // The null-conditional chain turns a missing service or data into null, which does not
        // equal false, so only a real false blocks here. This gate applies even to tutorials
        // marked IsActiveAlways.
        if (Game.Services.GetService<BakingService>()?.Data?.BakingTutorialData?.InitialTutorialShown == false)
        {
            return false;
        }

        var tutorialData = Game.Configurations.Baking.Tutorial.FindTutorialData(tutorialID);

        if (tutorialData == null || !tutorialData.IsIncluded)
        {
            return false;
        }

        if (tutorialData.IsActiveAlways)
        {
            return true;
        }

        // For example, a tutorial that is neither IsActiveAlways nor IsActiveInSandbox is blocked
        // while the game state carries the Sandbox flag; outside sandbox, the saved TutorialActive
        // switch decides.
        if (!tutorialData.IsActiveInSandbox && GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            return false;
        }

        return Game.Services.GetService<BakingService>().Data.BakingTutorialData.TutorialActive;
    }

    /// <summary>
    /// Editor context-menu entry that wipes the saved tutorial data through ClearAll.
    /// </summary>
    [ContextMenu("ClearAllTutorialsCompleted")]
    private void ClearAllTutorialsCompleted()
    {
        Game.Services.GetService<BakingService>().Data.BakingTutorialData.ClearAll();
    }

    #endregion
}
