/*
 * Prompts the setup tutorials for dispensers, the figurines drawer and product spawner spots when
 * the player reaches one that still needs setting up, either by clicking it in that state or by
 * opening its setup menu. Both routes lead to the same trigger. CompleteTutorial ignores tutorials
 * already stored as completed, so once completion is recorded, later events change nothing.
 * Handlers are attached through the base Start and removed in OnDestroy.
 */
#region

using Baking;
using Baking.ProductSpawner;
using UnityEngine;

#endregion

public class DispensersBakingTutorialTracker : BaseBakingTutorialTracker
{
    #region Inspector

    /// <summary>
    /// Several handlers share some of these triggers: the click and setup-menu handlers share the
    /// loose-products and topping setup triggers, and likewise the covering and figurine setup
    /// triggers.
    /// </summary>
    [SerializeField] private BakingTutorialTriggerData setupLooseProductsDispenserTrigger;
    [SerializeField] private BakingTutorialTriggerData setupToppingDustingDispenserTrigger;
    [SerializeField] private BakingTutorialTriggerData setupCoveringDispenserTrigger;
    [SerializeField] private BakingTutorialTriggerData cakeCoveringDispenserCustomizableTrigger;
    [SerializeField] private BakingTutorialTriggerData setupFigurineDispenserTrigger;
    [SerializeField] private BakingTutorialTriggerData setupProductSpawnerTrigger;

    #endregion

    #region Methods

    protected override void AttachToEvents()
    {
        base.AttachToEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.DispensersEvents.LooseProductDispenserClicked += HandleOnLooseProductDispenserClicked;
            bakingService.DispensersEvents.CakeCoveringDispenserClicked += HandleOnCakeCoveringDispenserClicked;
            bakingService.DispensersEvents.LooseProductDispenserSetupOpened += HandleOnLooseProductDispenserSetupOpened;
            bakingService.DispensersEvents.CakeCoveringDispenserSetupOpened += HandleOnCakeCoveringDispenserSetupOpened;
            bakingService.DispensersEvents.CakeCoveringDefinitionInstanceMenuSelected +=
                HandleOnCakeCoveringDefinitionInstanceMenuSelected;
            bakingService.FigurinesDrawerEvents.FigurinesDrawerClicked += HandleOnFigurinesDrawerClicked;
            bakingService.FigurinesDrawerEvents.FigurinesDrawerSetupOpened += HandleOnFigurinesDrawerSetupOpened;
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
            bakingService.DispensersEvents.LooseProductDispenserSetupOpened -= HandleOnLooseProductDispenserSetupOpened;
            bakingService.DispensersEvents.CakeCoveringDispenserSetupOpened -=
                HandleOnCakeCoveringDispenserSetupOpened;
            bakingService.DispensersEvents.CakeCoveringDefinitionInstanceMenuSelected -=
                HandleOnCakeCoveringDefinitionInstanceMenuSelected;
            bakingService.FigurinesDrawerEvents.FigurinesDrawerClicked -= HandleOnFigurinesDrawerClicked;
            bakingService.FigurinesDrawerEvents.FigurinesDrawerSetupOpened -= HandleOnFigurinesDrawerSetupOpened;
            bakingService.ProductSpawnerSpotsEvents.ProductSpawnerSpotClicked -= HandleOnProductSpawnerSpotClicked;
        }
    }

    private void HandleOnLooseProductDispenserClicked(LooseProductsDispenser looseProductsDispenser)
    {
        // Only a LooseProductID of -1 leads to setup tutorials here; clicks on dispensers with any
        // other ID are left to the purchase tutorials in BakingProductsBuyingTutorialTracker.
        if (looseProductsDispenser.LooseProductID == -1)
        {
            // The DecorationSide flag picks the topping and dusting trigger, and every other
            // dispenser type gets the loose-products trigger. The setup-menu handler below applies
            // the same split.
            if (looseProductsDispenser.DispenserType.HasFlag(LooseProductsDispenserType.DecorationSide))
            {
                CompleteTutorial(setupToppingDustingDispenserTrigger);
            }
            else
            {
                CompleteTutorial(setupLooseProductsDispenserTrigger);
            }
        }
    }

    private void HandleOnLooseProductDispenserSetupOpened(LooseProductsDispenser looseProductsDispenser)
    {
        // Opening the setup menu qualifies whatever the dispenser currently holds, unlike the
        // click path, which requires the -1 ID.
        if (looseProductsDispenser.DispenserType.HasFlag(LooseProductsDispenserType.DecorationSide))
        {
            CompleteTutorial(setupToppingDustingDispenserTrigger);
        }
        else
        {
            CompleteTutorial(setupLooseProductsDispenserTrigger);
        }
    }

    private void HandleOnCakeCoveringDispenserClicked(CakeCoveringDispenser cakeCoveringDispenser)
    {
        // Only a click on a dispenser with no covering definition counts here; one with a
        // definition is the purchase case in the other tracker.
        if (cakeCoveringDispenser.CurrentCoveringDefinition == null)
        {
            CompleteTutorial(setupCoveringDispenserTrigger);
        }
    }

    private void HandleOnCakeCoveringDispenserSetupOpened(CakeCoveringDispenser cakeCoveringDispenser)
    {
        CompleteTutorial(setupCoveringDispenserTrigger);
    }

    private void HandleOnCakeCoveringDefinitionInstanceMenuSelected(
        CakeCoveringDefinitionInstance definitionInstance)
    {
        // A null selection is skipped before OriginalDefinition is read, and only customizable
        // definitions complete this trigger.
        if (definitionInstance != null && definitionInstance.OriginalDefinition.IsCustomizable)
        {
            CompleteTutorial(cakeCoveringDispenserCustomizableTrigger);
        }
    }

    private void HandleOnFigurinesDrawerClicked(FigurinesDrawer figurinesDrawer)
    {
        // Mirrors the loose-products case: a FigurinesBundleID of -1 leads to the setup tutorial,
        // the same one the setup-menu handler below completes.
        if (figurinesDrawer.FigurinesBundleID == -1)
        {
            CompleteTutorial(setupFigurineDispenserTrigger);
        }
    }

    private void HandleOnFigurinesDrawerSetupOpened(FigurinesDrawer figurinesDrawer)
    {
        CompleteTutorial(setupFigurineDispenserTrigger);
    }

    private void HandleOnProductSpawnerSpotClicked(ProductSpawnerSpot productSpawnerSpot)
    {
        // Only empty non-liquid spots count here; empty liquid spots go to the liquid setup
        // trigger in BakingProductsBuyingTutorialTracker.
        if (productSpawnerSpot.ProductCount == 0 && productSpawnerSpot.PlateType != PlateSpawnerType.LiquidSpawner)
        {
            CompleteTutorial(setupProductSpawnerTrigger);
        }
    }

    #endregion
}
