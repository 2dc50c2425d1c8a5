/*
 * Completes day-end tutorials in the bakery. The pastry-sale event completes its trigger directly.
 * Each day start checks the checkout stand for leftover cakes and then launches two coroutines
 * that poll once per second. One coroutine fires after the day's elapsed real time passes a
 * threshold while cakes remain on the stand. The other waits until the real time left before day
 * end drops to a margin, and fires unless time skipping is active. DetachFromEvents stops both
 * coroutines.
 */
using Baking;
using Baking.Checkout;
using UnityEngine;
using System.Collections;

public class BakingDayEndTutorialTracker : BaseBakingTutorialTracker
{
    [SerializeField]
    private BakingTutorialTriggerData earlierDayEndTrigger;
    [SerializeField]
    private BakingTutorialTriggerData dayEndComingTrigger;
    [SerializeField]
    private BakingTutorialTriggerData saleProcessBeganTrigger;
    [SerializeField]
    private BakingTutorialTriggerData unsoldPastriesTrigger;

    [Header("Days EndComing Tutorial")]
    [SerializeField]
    private float earlierDayEndSecondsSinceStart = 15 * 60;
    [SerializeField]
    private float dayEndComingSecondsSinceDayEnd = 60;

    protected override void AttachToEvents()
    {
        base.AttachToEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.OthersEvents.PastrySaleProcessBegan += HandleOnPastrySaleProcessBegan;
        }

        if (Game.CurrentGameService.DayFlow != null)
        {
            Game.CurrentGameService.DayFlow.DayStarted += HandleOnDayStarted;
        }
    }

    protected override void DetachFromEvents()
    {
        base.DetachFromEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.OthersEvents.PastrySaleProcessBegan -= HandleOnPastrySaleProcessBegan;
        }

        if (Game.CurrentGameService.DayFlow != null)
        {
            Game.CurrentGameService.DayFlow.DayStarted -= HandleOnDayStarted;
        }

        // Stops both polling coroutines so they cannot complete tutorials after the tracker has
        // detached.
        StopAllCoroutines();
    }

    private void HandleOnPastrySaleProcessBegan()
    {
        CompleteTutorial(saleProcessBeganTrigger);
    }

    private void HandleOnDayStarted()
    {
        BakingCheckoutStand checkout = Game.KitchenServices?.ObjectContainer?.GetObject<BakingCheckoutStand>();

        // Cakes still on the stand when a new day starts count as unsold pastries from the
        // previous day.
        if (checkout != null && checkout.Cakes.Count > 0)
        {
            CompleteTutorial(unsoldPastriesTrigger);
        }

        // Each DayStarted launches a new pair of coroutines. Pairs from earlier days keep running
        // unless they have finished or been stopped.
        StartCoroutine(EarlierDayEndCoroutine());
        StartCoroutine(DayEndComingCoroutine());
    }

    private IEnumerator EarlierDayEndCoroutine()
    {
        BakingCheckoutStand checkout = Game.KitchenServices?.ObjectContainer?.GetObject<BakingCheckoutStand>();

        if (checkout == null)
        {
            yield break;
        }

        // The stand is looked up once. The loop polls every second until the trigger fires or the
        // reference compares equal to null.
        while (checkout != null)
        {
            if (checkout.Cakes.Count > 0)
            {
                // With the default of 900, a check at 905 elapsed seconds with one cake on the
                // stand completes the trigger and ends the coroutine.
                if (Game.CurrentBakingGameService.BakingTime.CurrentDayRealTimeSpan.TotalSeconds >= earlierDayEndSecondsSinceStart)
                {
                    CompleteTutorial(earlierDayEndTrigger);
                    yield break;
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    private IEnumerator DayEndComingCoroutine()
    {
        // Polls each second. With the default of 60, the loop exits as soon as 60 or fewer seconds
        // remain.
        while (Game.CurrentBakingGameService.BakingTime.CurrentRealtimeSpanToDayEnd.TotalSeconds > dayEndComingSecondsSinceDayEnd)
        {
            yield return new WaitForSeconds(1f);
        }

        // If the player is skipping time when the margin is reached, the tutorial is not completed
        // and this coroutine does not try again.
        if (!Game.KitchenServices.KitchenInput.TimeSkipping)
        {
            CompleteTutorial(dayEndComingTrigger);

        }
    }
}
