/*
 * Completes oven, glove, syringe, perk and finance-view tutorials from baking-service and
 * smartphone events. Opening the oven door or interacting with the oven completes oven usage. A
 * door opening also completes the temperature check when the tray spawn point holds a container
 * form with a cake in its dough slot, or a dummy form. Hovering a syringe attachment counts only
 * while the player holds a syringe tool. The remaining events each map directly to their own
 * trigger.
 */
using Baking;
using Baking.Cream;

public class BakingOthersTutorialTracker : BaseBakingTutorialTracker
{
    [UnityEngine.SerializeField]
    private BakingTutorialTriggerData ovenUsageTrigger;
    [UnityEngine.SerializeField]
    private BakingTutorialTriggerData cakeTemperatureCheckTrigger;
    [UnityEngine.SerializeField]
    private BakingTutorialTriggerData heatProofGlovesAlwaysOnTrigger;
    [UnityEngine.SerializeField]
    private BakingTutorialTriggerData hoverSyringeAttachmentWhileHoldingSyringeToolTrigger;
    [UnityEngine.SerializeField]
    private BakingTutorialTriggerData perkApplicationOpenedTrigger;
    [UnityEngine.SerializeField]
    private BakingTutorialTriggerData dayEndFinanceViewShownTrigger;

    protected override void AttachToEvents()
    {
        base.AttachToEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.OthersEvents.OvenDoorOpened += HandleOnOvenDoorOpened;
            bakingService.OthersEvents.InteractedWithOven += HandleOnInteractedWithOven;
            bakingService.OthersEvents.HotProductPicked += HandleOnHotProductPicked;
            bakingService.OthersEvents.SyringeAttachmentHovered += HandleOnSyringeAttachmentHovered;
            bakingService.OthersEvents.DaySummaryFinanceViewShown += HandleOnDaySummaryFinanceViewShown;
            bakingService.SmartphoneEvents.SmartphonePerkApplicationOpened += HandleOnSmartphonePerkApplicationOpened;
        }
    }

    protected override void DetachFromEvents()
    {
        base.DetachFromEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.OthersEvents.OvenDoorOpened -= HandleOnOvenDoorOpened;
            bakingService.OthersEvents.InteractedWithOven -= HandleOnInteractedWithOven;
            bakingService.OthersEvents.HotProductPicked -= HandleOnHotProductPicked;
            bakingService.OthersEvents.SyringeAttachmentHovered -= HandleOnSyringeAttachmentHovered;
            bakingService.OthersEvents.DaySummaryFinanceViewShown -= HandleOnDaySummaryFinanceViewShown;
            bakingService.SmartphoneEvents.SmartphonePerkApplicationOpened -= HandleOnSmartphonePerkApplicationOpened;
        }
    }

    private void HandleOnOvenDoorOpened(BakingOvenEventsController bakingOvenEventsController)
    {
        CompleteTutorial(ovenUsageTrigger);

        // The match needs both a ContainerBakingForm and a cake in its dough slot, so an empty
        // form on the tray does not count.
        if (bakingOvenEventsController.TraySpawnPointMovable is ContainerBakingForm containerBakingForm && containerBakingForm.DoughSlot.CurrentCake != null)
        {
            CompleteTutorial(cakeTemperatureCheckTrigger);
        }

        // A DummyBakingForm counts without any check for a cake.
        if (bakingOvenEventsController.TraySpawnPointMovable is DummyBakingForm dummyBakingForm)
        {
            CompleteTutorial(cakeTemperatureCheckTrigger);
        }
    }

    private void HandleOnInteractedWithOven(BakingOvenEventsController bakingOvenEventsController)
    {
        CompleteTutorial(ovenUsageTrigger);
    }
    
    private void HandleOnHotProductPicked()
    {
        CompleteTutorial(heatProofGlovesAlwaysOnTrigger);
    }

    private void HandleOnSyringeAttachmentHovered(ISyringeAttachement syringeAttachement)
    {
        // A null attachment, or any held object that is not a syringe tool, leaves the tutorial
        // incomplete.
        if (Player.Me.ActiveMovable is ISyringeTool && syringeAttachement != null)
        {
            CompleteTutorial(hoverSyringeAttachmentWhileHoldingSyringeToolTrigger);
        }
    }
    
    private void HandleOnDaySummaryFinanceViewShown()
    {
        CompleteTutorial(dayEndFinanceViewShownTrigger);
    }

    private void HandleOnSmartphonePerkApplicationOpened()
    {
        CompleteTutorial(perkApplicationOpenedTrigger);
    }
}
