/*
 * Turns first purchases into tutorial prompts. It listens to dispenser clicks and product spawner
 * spot events from BakingService and picks one of five serialized triggers from what the clicked
 * object currently holds. It then passes that trigger to the base CompleteTutorial, which decides
 * whether a prompt appears. Each override calls base first so the player hand events stay wired.
 */
#region

using Baking;
using Baking.ProductSpawner;
using UnityEngine;

#endregion

public class BakingProductsBuyingTutorialTracker : BaseBakingTutorialTracker
{
    #region Inspector

    /// <summary>
    /// Each trigger is assigned in the Inspector; CompleteTutorial silently ignores one that is
    /// unassigned or has no configuration data.
    /// </summary>
    [SerializeField] private BakingTutorialTriggerData firstTimeBoughtLooseProductTrigger;
    [SerializeField] private BakingTutorialTriggerData firstTimeBoughtToppingTrigger;
    [SerializeField] private BakingTutorialTriggerData firstTimeBoughtCakeCoveringTrigger;
    [SerializeField] private BakingTutorialTriggerData firstTimeBoughtProductFromSpawnerTrigger;
    [SerializeField] private BakingTutorialTriggerData setupLiquidProductSpawnerTrigger;

    #endregion

    #region Methods

    protected override void AttachToEvents()
    {
        base.AttachToEvents();

        // If BakingService is not registered when Start runs, none of these handlers is attached,
        // and this tracker only reacts through the base class.
        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.DispensersEvents.LooseProductDispenserClicked += HandleOnLooseProductDispenserClicked;
            bakingService.DispensersEvents.CakeCoveringDispenserClicked += HandleOnCakeCoveringDispenserClicked;
            bakingService.ProductSpawnerSpotsEvents.ProductSpawnerSpotProductCountChanged +=
                HandleOnProductSpawnerSpotProductCountChanged;
            bakingService.ProductSpawnerSpotsEvents.ProductSpawnerSpotClicked += HandleOnProductSpawnerSpotClicked;
        }
    }

    protected override void DetachFromEvents()
    {
        base.DetachFromEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.DispensersEvents.LooseProductDispenserClicked -= HandleOnLooseProductDispenserClicked;
            bakingService.DispensersEvents.CakeCoveringDispenserClicked -= HandleOnCakeCoveringDispenserClicked;
            bakingService.ProductSpawnerSpotsEvents.ProductSpawnerSpotProductCountChanged -=
                HandleOnProductSpawnerSpotProductCountChanged;
            bakingService.ProductSpawnerSpotsEvents.ProductSpawnerSpotClicked -= HandleOnProductSpawnerSpotClicked;
        }
    }

    private void HandleOnLooseProductDispenserClicked(LooseProductsDispenser looseProductsDispenser)
    {
        // A LooseProductID of -1 is ignored here. DispensersBakingTutorialTracker routes that same
        // case to its setup tutorials, so the two trackers split each click between them.
        if (looseProductsDispenser.LooseProductID == -1)
        {
            return;
        }

        // HasFlag is true whenever the DecorationSide bit is set, even if other type bits are set
        // too.
        if (looseProductsDispenser.DispenserType.HasFlag(LooseProductsDispenserType.DecorationSide))
        {
            CompleteTutorial(firstTimeBoughtToppingTrigger);
        }
        else
        {
            CompleteTutorial(firstTimeBoughtLooseProductTrigger);
        }
    }

    private void HandleOnCakeCoveringDispenserClicked(CakeCoveringDispenser cakeCoveringDispenser)
    {
        if (cakeCoveringDispenser.CurrentCoveringDefinition != null)
        {
            CompleteTutorial(firstTimeBoughtCakeCoveringTrigger);
        }
    }

    private void HandleOnProductSpawnerSpotProductCountChanged(ProductSpawnerSpot productSpawnerSpot)
    {
        // Any count change on a non-liquid spot counts as a purchase; liquid spots are handled
        // only through the click handler below.
        if (productSpawnerSpot.PlateType != PlateSpawnerType.LiquidSpawner)
        {
            CompleteTutorial(firstTimeBoughtProductFromSpawnerTrigger);
        }
    }

    private void HandleOnProductSpawnerSpotClicked(ProductSpawnerSpot productSpawnerSpot)
    {
        // Only an empty liquid spot prompts this setup tutorial; DispensersBakingTutorialTracker
        // handles the empty non-liquid case.
        if (productSpawnerSpot.ProductCount == 0 && productSpawnerSpot.PlateType == PlateSpawnerType.LiquidSpawner)
        {
            CompleteTutorial(setupLiquidProductSpawnerTrigger);
        }
    }

    #endregion
}
