/*
 * Completes equipment-buying tutorials from baking-service events. Opening the smartphone shop app
 * completes the assembling-order trigger. Any parcel delivery completes the collecting-order
 * trigger. Each subscription added in AttachToEvents is removed in DetachFromEvents, alongside the
 * base class hooks.
 */
using Baking;
using Parcel;

public class BakingEquipmentBuyingTutorialTracker : BaseBakingTutorialTracker
{
    [UnityEngine.SerializeField]
    private BakingTutorialTriggerData equipmentBuyingAssemblingOrderTrigger;
    [UnityEngine.SerializeField]
    private BakingTutorialTriggerData equipmentBuyingCollectingOrderTrigger;
    [UnityEngine.SerializeField]
    private BakingTutorialTriggerData equipmentUnlockingTrigger;


    protected override void AttachToEvents()
    {
        base.AttachToEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.SmartphoneEvents.SmartphoneShopApplicationOpened += HandleOnSmartphoneShopApplicationOpened;
            bakingService.OthersEvents.ParcelDelivered += HandleOnParcelDelivered;
        }
    }

    protected override void DetachFromEvents()
    {
        base.DetachFromEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.SmartphoneEvents.SmartphoneShopApplicationOpened -= HandleOnSmartphoneShopApplicationOpened;
            bakingService.OthersEvents.ParcelDelivered -= HandleOnParcelDelivered;
        }
    }

    private void HandleOnSmartphoneShopApplicationOpened()
    {
        CompleteTutorial(equipmentBuyingAssemblingOrderTrigger);
    }
    
    private void HandleOnParcelDelivered(ParcelData parcelData)
    {
        // parcelData is not inspected, so every delivered parcel completes this trigger, whatever
        // it contains.
        CompleteTutorial(equipmentBuyingCollectingOrderTrigger);
    }
}
