/*
 * Plays a configured sound, after its own delay, whenever an item is added to or removed from the
 * cart of the GUIFastDelivery on the same object. The cart handlers are attached only while this
 * component is enabled.
 */
using DarkTonic.MasterAudio;
using Shelter.GUI;
using UnityEngine;

[RequireComponent(typeof(GUIFastDelivery))]
public class FastDeliverySounds : MonoBehaviour
{
    [SerializeField]
    private string purchaseSound;

    [SerializeField]
    private float purchaseSoundDelay;

    [SerializeField]
    private string sellSound;

    [SerializeField]
    private float sellSoundDelay;

    private GUIFastDelivery fastDelivery;

    /// <summary>
    /// Awake runs before OnEnable, so the component reference exists before the cart subscriptions
    /// are made.
    /// </summary>
    private void Awake()
    {
        if (fastDelivery == null)
        {
            fastDelivery = GetComponent<GUIFastDelivery>();
        }
    }

    private void OnEnable()
    {
        fastDelivery.Cart.HandleItemAddedSound += PlayPurchaseSound;
        fastDelivery.Cart.HandleItemRemovedSound += PlaySellSound;
    }

    /// <summary>
    /// Unsubscribing here keeps re-enabling from adding a second copy of each handler.
    /// </summary>
    private void OnDisable()
    {
        fastDelivery.Cart.HandleItemAddedSound -= PlayPurchaseSound;
        fastDelivery.Cart.HandleItemRemovedSound -= PlaySellSound;
    }

    private void PlayPurchaseSound()
    {
        MasterAudio.PlaySoundAndForget(purchaseSound, delaySoundTime: purchaseSoundDelay);
    }

    private void PlaySellSound()
    {
        MasterAudio.PlaySoundAndForget(sellSound, delaySoundTime: sellSoundDelay);
    }
}
