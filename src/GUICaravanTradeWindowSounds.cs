/*
 * Plays a purchase or sell sound, each after its own delay, when the current shelter game's trade
 * service reports an item bought or sold. The handlers are attached only while this component is
 * enabled.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class GUICaravanTradeWindowSounds : MonoBehaviour
{
    [SerializeField]
    private string purchaseSound;

    [SerializeField]
    private float purchaseSoundDelay;

    [SerializeField]
    private string sellSound;

    [SerializeField]
    private float sellSoundDelay;

    /// <summary>
    /// Reads Game.CurrentShelterGameService on both enable and disable, so the service has to exist
    /// at both moments.
    /// </summary>
    private void OnEnable()
    {
        Game.CurrentShelterGameService.Trade.ItemBought += PlayPurchaseSound;
        Game.CurrentShelterGameService.Trade.ItemSold += PlaySellSound;
    }

    private void OnDisable()
    {
        Game.CurrentShelterGameService.Trade.ItemBought -= PlayPurchaseSound;
        Game.CurrentShelterGameService.Trade.ItemSold -= PlaySellSound;
    }

    /// <summary>
    /// The price data and quantity are ignored, so each event plays one sound whatever the amount.
    /// </summary>
    private void PlayPurchaseSound(Configuration.PricesConfigurationData.PriceData priceData, int quantity)
    {
        MasterAudio.PlaySoundAndForget(purchaseSound, delaySoundTime: purchaseSoundDelay);
    }

    private void PlaySellSound(Configuration.PricesConfigurationData.PriceData priceData, int quantity)
    {
        MasterAudio.PlaySoundAndForget(sellSound, delaySoundTime: sellSoundDelay);
    }
}
