/*
 * Blocks photo mode and the pause menu once the guests manager reports that all dinner dishes have
 * been put, and lifts both blocks again on deinitialization. The module registers itself with the
 * dinner manager in Awake, subscribes to the guests manager in Initialize, and OnDestroy runs
 * Deinitialize to unsubscribe and undo the block.
 */
using System.Collections.Generic;
using UnityEngine;
using CS.GUI;

public class ChristmasDinnerEventsListenerModule : MonoBehaviour, IChristmasDinnerModule
{
    /// <summary>
    /// Resolved anew on every access; null when no ChristmasDinnerManager instance exists, which is
    /// why each use is null-checked.
    /// </summary>
    private ChristmasDinnerGuestsManager GuestsManager => LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me?.ChristmasDinnerModules.Get<ChristmasDinnerGuestsManager>();
    private bool InputDisabled { get; set; }

    public void Initialize()
    {
        if (GuestsManager != null)
        {
            GuestsManager.OnPutAllChrsitmasDinnerDishes += HandleOnPutAllChrsitmasDinnerDishes;
        }
    }

    public void SetDefaultData() { }

    public void Deinitialize()
    {
        if (GuestsManager != null)
        {
            GuestsManager.OnPutAllChrsitmasDinnerDishes -= HandleOnPutAllChrsitmasDinnerDishes;
        }

        // The flag makes sure only blocks that this module set are lifted.
        if (InputDisabled)
        {
            LanleTix.Singleton<PhotoModeEffects>.Me.BlockPhotomode = false;
            GUIKitchen.Me.BlockPauseMenu(false);
        }
    }

    private void Awake()
    {
        LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me?.RegisterChristmasDinnerModule<ChristmasDinnerEventsListenerModule>(this);
    }

    private void OnDestroy()
    {
        Deinitialize();
    }

    private void HandleOnPutAllChrsitmasDinnerDishes(List<ChristmasDinnerDishData> dishes)
    {
        DisableInput();
    }

    private void DisableInput()
    {
        InputDisabled = true;
        LanleTix.Singleton<PhotoModeEffects>.Me.BlockPhotomode = true;
        GUIKitchen.Me.BlockPauseMenu(true);
    }
}
