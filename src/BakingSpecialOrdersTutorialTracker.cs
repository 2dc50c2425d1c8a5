/*
 * Completes the special-order tutorials as the player meets the feature: an order appearing, the
 * smartphone special-orders app and its details view being opened, and an order's realization time
 * beginning. Handlers are attached to BakingService's smartphone and special-order events when the
 * base Start runs and are removed in OnDestroy. Each handler hands its trigger to the base
 * CompleteTutorial.
 */
#region

using Baking;
using Baking.GameplayFlow;
using UnityEngine;

#endregion

public class BakingSpecialOrdersTutorialTracker : BaseBakingTutorialTracker
{
    #region Inspector

    [SerializeField] private BakingTutorialTriggerData firstSpecialOrderAppearedTrigger;
    [SerializeField] private BakingTutorialTriggerData firstTimeOpenedSpecialOrdersTrigger;
    [SerializeField] private BakingTutorialTriggerData firstTimeOpeneSpecialOrdersDetailsTrigger;
    [SerializeField] private BakingTutorialTriggerData checkoutFirstSpecialOrderTrigger;

    #endregion

    #region Methods

    protected override void AttachToEvents()
    {
        base.AttachToEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.SmartphoneEvents.SmartphoneSpecialOrdersApplicationOpened +=
                HandleOnSpecialOrdersApplicationOpened;
            bakingService.SmartphoneEvents.SmartphoneSpecialOrdersDetailsOpened +=
                HandleOnSpecialOrdersDetailsOpened;
            bakingService.SpecialOrders.SpecialOrderAppeared += HandleOnSpecialOrderAppeared;
            bakingService.SpecialOrders.SpecialOrderRealizationTimeBegan += HandleOnSpecialOrderRealizationTimeBegan;
        }
    }

    protected override void DetachFromEvents()
    {
        base.DetachFromEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.SmartphoneEvents.SmartphoneSpecialOrdersApplicationOpened -=
                HandleOnSpecialOrdersApplicationOpened;
            bakingService.SmartphoneEvents.SmartphoneSpecialOrdersDetailsOpened -=
                HandleOnSpecialOrdersDetailsOpened;
            bakingService.SpecialOrders.SpecialOrderAppeared -= HandleOnSpecialOrderAppeared;
            bakingService.SpecialOrders.SpecialOrderRealizationTimeBegan -= HandleOnSpecialOrderRealizationTimeBegan;
        }
    }

    private void HandleOnSpecialOrderAppeared(IBakingSpecialOrderRead specialOrder)
    {
        CompleteTutorial(firstSpecialOrderAppearedTrigger);
    }

    private void HandleOnSpecialOrdersApplicationOpened()
    {
        // Opening the app only counts once at least one special order exists, so opening it empty
        // does not use up the tutorial. GetService is called here without the TryGetService check
        // used when attaching.
        if (Game.Services.GetService<BakingService>().SpecialOrders.AllSpecialOrdersRead.Count > 0)
        {
            CompleteTutorial(firstTimeOpenedSpecialOrdersTrigger);
        }
    }

    private void HandleOnSpecialOrdersDetailsOpened()
    {
        // No condition is checked: any opening of the details view qualifies.
        CompleteTutorial(firstTimeOpeneSpecialOrdersDetailsTrigger);
    }

    private void HandleOnSpecialOrderRealizationTimeBegan(IBakingSpecialOrderRead specialOrderRead)
    {
        // Fires on the first order whose realization time begins. Later orders reach
        // CompleteTutorial too but change nothing once the tutorial is stored as completed.
        CompleteTutorial(checkoutFirstSpecialOrderTrigger);
    }

    #endregion
}
