/*
 * Completes decoration tutorials from baking-service events, from context completion and from what
 * the player holds. Entering the topping, syringe or decoration-item contexts completes the
 * matching trigger at once. Stack, topping, covering and item-decoration changes add the cake to a
 * set. One end-of-frame coroutine then compares each collected cake's complexity with complexity
 * level 0 and clears the set. The coroutine handler property also acts as a flag, so no second
 * batch starts while one is pending.
 */
using System.Collections.Generic;
using Baking;
using UnityEngine;
using System.Collections;

public class BakingDecorationTutorialTracker : BaseBakingTutorialTracker
{
    [SerializeField]
    private BakingTutorialTriggerData cakeStackedTrigger;
    [SerializeField]
    private BakingTutorialTriggerData firstTimeHoldSpatulaWithCoveringTrigger;
    [SerializeField]
    private BakingTutorialTriggerData enteredToppingContextTrigger;
    [SerializeField]
    private BakingTutorialTriggerData enteredTracingContextTrigger;
    [SerializeField]
    private BakingTutorialTriggerData enteredDecorationItemContextTrigger;
    [SerializeField]
    private BakingTutorialTriggerData lastDecorationStepPerformedWithItemPlacedTrigger;
    [SerializeField]
    private BakingTutorialTriggerData cakeComplexityIncreasedTutorialTrigger;

    private Cake LastHoveredCake { get; set; }
    /// <summary>
    /// Holds the pending batch coroutine. A non-null value means a check is already scheduled, and
    /// the coroutine sets it back to null when it finishes.
    /// </summary>
    private IEnumerator CompleteCakeComplexityTutorialCoroutineHandler { get; set; }
    /// <summary>
    /// A HashSet, so a cake changed several times before the batch runs is checked only once.
    /// </summary>
    private HashSet<Cake> CakesToTestComplexity { get; set; } = new HashSet<Cake>();

    protected override void AttachToEvents()
    {
        base.AttachToEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.OthersEvents.ToppingContextEntered += HandleOnToppingContextEntered;
            bakingService.OthersEvents.PastrySyringeContextEntered += HandleOnPastrySyringeContextEntered;
            bakingService.OthersEvents.DecorationItemContextEntered += HandleOnDecorationItemContextEntered;
            bakingService.CakeEvents.CakeStackChanged += HandleOnCakeStackChanged;
            bakingService.CakeEvents.CakeToppingChanged += HandleOnCakeToppingChanged;
            bakingService.CakeEvents.CakeCoveringChanged += HandleOnCakeCoveringChanged;
            bakingService.CakeEvents.CakeItemDecorationChanged += HandleCakeItemDecorationChanged;
            bakingService.OthersEvents.CoveringDecorationToolChanged += HandleOnCoveringDecorationToolChanged;
        }

        if (ContextStrategyController.Me != null)
        {
            ContextStrategyController.Me.OnContextComplete += HandleOnContextComplete;
        }
    }

    protected override void DetachFromEvents()
    {
        base.DetachFromEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.OthersEvents.ToppingContextEntered -= HandleOnToppingContextEntered;
            bakingService.OthersEvents.PastrySyringeContextEntered -= HandleOnPastrySyringeContextEntered;
            bakingService.OthersEvents.DecorationItemContextEntered -= HandleOnDecorationItemContextEntered;
            bakingService.CakeEvents.CakeStackChanged -= HandleOnCakeStackChanged;
            bakingService.CakeEvents.CakeToppingChanged -= HandleOnCakeToppingChanged;
            bakingService.CakeEvents.CakeCoveringChanged -= HandleOnCakeCoveringChanged;
            bakingService.CakeEvents.CakeItemDecorationChanged -= HandleCakeItemDecorationChanged;
            bakingService.OthersEvents.CoveringDecorationToolChanged -= HandleOnCoveringDecorationToolChanged;
        }

        if (ContextStrategyController.Me != null)
        {
            ContextStrategyController.Me.OnContextComplete -= HandleOnContextComplete;
        }

        // Ends any pending complexity batch or other coroutine started by this tracker.
        StopAllCoroutines();
    }

    protected override void HandleOnPickUp(IMovable movable)
    {
        base.HandleOnPickUp(movable);
        // After a pickup, checks what the player is now holding.
        TryCompleteTutorialByHoldingMovable(movable);
    }

    protected override void HandleOnChangePlayerHandMovable(IMovable movable, bool state)
    {
        base.HandleOnChangePlayerHandMovable(movable, state);

        // The check runs only when state is false. The held object is read from
        // Player.Me.ActiveMovable, not from the argument.
        if (!state)
        {
            TryCompleteTutorialByHoldingMovable(movable);
        }
    }

    private void TryCompleteTutorialByHoldingMovable(IMovable movable)
    {
        // The cast gives null for anything but a covering tool. Holding another object, or a
        // spatula with no covering loaded, completes nothing.
        var spatula = Player.Me.ActiveMovable as CakeCoveringDecorationTool;
        if (spatula != null && spatula.CurrentCoveringDefinitionInstance != null)
        {
            CompleteTutorial(firstTimeHoldSpatulaWithCoveringTrigger);
        }
    }

    private void HandleOnToppingContextEntered()
    {
        CompleteTutorial(enteredToppingContextTrigger);
    }

    private void HandleOnPastrySyringeContextEntered()
    {
        CompleteTutorial(enteredTracingContextTrigger);
    }

    private void HandleOnDecorationItemContextEntered()
    {
        CompleteTutorial(enteredDecorationItemContextTrigger);
    }

    private void HandleOnCakeStackChanged(Cake cake)
    {
        // Placing one cake on another gives a whole-stack count of 2 and completes the stacked
        // trigger. A lone cake counts as 1.
        if (cake.StackingComponent.GetWholeStackCakes().Count > 1)
        {
            CompleteTutorial(cakeStackedTrigger);
        }

        // Complexity level 0 from the hashtags configuration is the baseline, and any other level
        // counts as increased. The same check runs again in the batch below, after the end of the
        // frame.
        if (cake.GetCakeComplexity() != Game.Configurations.Baking.HashtagsConfiguration.GetCakeComplexity(0))
        {
            CompleteTutorial(cakeComplexityIncreasedTutorialTrigger);
        }

        TryToCompleteComplexityTutorialForCake(cake);
    }

    private void HandleOnCoveringDecorationToolChanged(CakeCoveringDecorationTool coveringDecorationTool)
    {
        // Completes only when the changed tool is the one currently in the player's hand.
        if (Player.Me.ActiveMovable == coveringDecorationTool)
        {
            CompleteTutorial(firstTimeHoldSpatulaWithCoveringTrigger);
        }
    }

    private void HandleOnContextComplete(ContextObjectData srcData, ContextObjectData destData)
    {
        // When srcData is present, only its cake is checked. destData is examined only when
        // srcData is null.
        if (srcData != null)
        {
            Cake cake = srcData.GetComponent<Cake>();

            // Completes when, after a context ends, the cake has at least one attached decoration
            // item.
            if (cake != null && cake.DecorationComponent.Decorations.AttachedItemsCollection.Count > 0)
            {
                CompleteTutorial(lastDecorationStepPerformedWithItemPlacedTrigger);
            }
        }
        else if (destData != null)
        {
            Cake cake = destData.GetComponent<Cake>();

            if (cake != null && cake.DecorationComponent.Decorations.AttachedItemsCollection.Count > 0)
            {
                CompleteTutorial(lastDecorationStepPerformedWithItemPlacedTrigger);
            }
        }
    }

    private void HandleOnCakeToppingChanged(Cake cake) => TryToCompleteComplexityTutorialForCake(cake);

    private void HandleOnCakeCoveringChanged(Cake cake) => TryToCompleteComplexityTutorialForCake(cake);

    private void HandleCakeItemDecorationChanged(Cake cake) => TryToCompleteComplexityTutorialForCake(cake);

    private void TryToCompleteComplexityTutorialForCake(Cake cake)
    {
        // Adding a cake that is already in the set has no effect.
        CakesToTestComplexity.Add(cake);

        // Only one batch coroutine runs at a time. Cakes changed while it waits join the same
        // batch.
        if (CompleteCakeComplexityTutorialCoroutineHandler == null)
        {
            CompleteCakeComplexityTutorialCoroutineHandler = CompleteCakeComplexityTutorialCoroutine();
            StartCoroutine(CompleteCakeComplexityTutorialCoroutineHandler);
        }
    }

    private IEnumerator CompleteCakeComplexityTutorialCoroutine()
    {
        // Waiting for the end of the frame lets every change made in this frame land before
        // complexity is read.
        yield return new WaitForEndOfFrame();

        foreach (Cake cake in CakesToTestComplexity)
        {
            if (cake.GetCakeComplexity() != Game.Configurations.Baking.HashtagsConfiguration.GetCakeComplexity(0))
            {
                CompleteTutorial(cakeComplexityIncreasedTutorialTrigger);
            }
        }

        // Clears the set and resets the handler so that the next change schedules a fresh batch.
        CakesToTestComplexity.Clear();
        CompleteCakeComplexityTutorialCoroutineHandler = null;
    }
}
