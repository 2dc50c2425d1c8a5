/*
 * Prepares the current sandbox game mode according to GameManager's game state, unlocking cash,
 * content or perks. For the baking sandbox it also rewires the phone's Sweetgram views and hides
 * the baking HUD. Its save pack is empty, so no sandbox state is stored or restored.
 */
using UnityEngine;
using LanleTix;
using WI;

public class SandboxManager : TemporalSingleton<SandboxManager>
{
    public void Initialize()
    {
        // Game states other than the five sandboxes listed fall through and change nothing.
        switch (Singleton<GameManager>.Me.GameState)
        {
            case GameState.Sandbox:
                InitializeClassicSandbox();
                break;
            case GameState.BakingSandbox:
                InitializeBakingSandbox();
                break;
            case GameState.PizzaSandbox:
                InitializePizzaSandbox();
                break;
            case GameState.ShelterSandbox:
                InitializeShelterSandbox();
                break;
            case GameState.SushiSandbox:
                InitializeSushiSandbox();
                break;
        }
    }


    /// <summary>
    /// The pizza sandbox only raises cash; perks and content stay as they are.
    /// </summary>
    public void InitializePizzaSandbox()
    {
        PlayerStats.Me.ForceSetCash(999999f);
    }

    public void InitializeShelterSandbox()
    {
        ShelterSkillSystem.Me.UnlockAllPerks();
    }
    public void InitializeSushiSandbox()
    {
        SkillSystem.Me.UnlockAllPerks();
    }

    /// <summary>
    /// Cash, content and perks are unlocked before the phone views are rewired and the baking HUD
    /// object is deactivated.
    /// </summary>
    public void InitializeBakingSandbox()
    {
        PlayerStats.Me.ForceSetCash(999999f);
        Game.Services.GetService<Baking.BakingService>().ContentUnlock.UnlockAll();
        BakingSkillSystem.Me.UnlockAllPerks();

        SetupPhoneTabs();

        CS.GUI.UIBakingHUD.Me.gameObject.SetActive(false);

    }


    /// <summary>
    /// Replaces the arrow navigation between three Sweetgram views: daily tags leads to player
    /// details, player details leads back to daily tags or forward to photos, and photos leads back
    /// to player details. RemoveAllListeners clears the runtime listeners first, so each arrow ends
    /// up with only the new handler.
    /// </summary>
    private void SetupPhoneTabs()
    {
        Baking.GUI.PhoneUI.Sweetgram.SweetgramDailyTags tags = Baking.GUI.PhoneUI.PhoneController.Me.GetView<Baking.GUI.PhoneUI.Sweetgram.SweetgramDailyTags>();
        tags.RightArrowButton?.onClick.RemoveAllListeners();
        tags.RightArrowButton?.onClick.AddListener( () => Baking.GUI.PhoneUI.PhoneController.Me.GetView<Baking.GUI.PhoneUI.Sweetgram.SweetgramPlayerDetailsView>().Show(false));

        var detailsView = Baking.GUI.PhoneUI.PhoneController.Me.GetView<Baking.GUI.PhoneUI.Sweetgram.SweetgramPlayerDetailsView>();
        // ViewOnBack is cleared on the details view.
        detailsView.ViewOnBack = null;
        detailsView.LeftArrowButton?.onClick.RemoveAllListeners();
        detailsView.LeftArrowButton?.onClick.AddListener(() => Baking.GUI.PhoneUI.PhoneController.Me.GetView<Baking.GUI.PhoneUI.Sweetgram.SweetgramDailyTags>().Show(true));

        if (detailsView.RightArrowButton != null)
        {
            detailsView.RightArrowButton?.gameObject.SetActive(true);
            detailsView.RightArrowButton?.onClick.RemoveAllListeners();
            detailsView.RightArrowButton?.onClick.AddListener(() => Baking.GUI.PhoneUI.PhoneController.Me.GetView<Baking.GUI.PhoneUI.Sweetgram.SweetgramPhotosView>().Show(false));
        }

        // The details view switches to its sandbox player details and sandbox ranking panel, and
        // the standard ranking panel is hidden.
        detailsView.PlayerDetails = detailsView.RankingPlayerDetailsSandbox;
        detailsView.RankingInfoStandard.gameObject.SetActive(false);
        detailsView.RankingInfoSandbox.gameObject.SetActive(true);

        var photosView = Baking.GUI.PhoneUI.PhoneController.Me.GetView<Baking.GUI.PhoneUI.Sweetgram.SweetgramPhotosView>();
        photosView.LeftArrowButton?.onClick.RemoveAllListeners();
        photosView.LeftArrowButton?.onClick.AddListener(() => Baking.GUI.PhoneUI.PhoneController.Me.GetView<Baking.GUI.PhoneUI.Sweetgram.SweetgramPlayerDetailsView>().Show(true));
    }


    /// <summary>
    /// The classic sandbox sets cash and calls InstantRepairAllOfStand on StandsStartStateManager.
    /// </summary>
    public void InitializeClassicSandbox()
    {
        PlayerStats.Me.ForceSetCash(999999f);
        StandsStartStateManager.Me.InstantRepairAllOfStand();
    }



    /// <summary>
    /// Returns a new pack whose methods do nothing and which reports no binary data, so loading a
    /// save restores nothing from here.
    /// </summary>
    public ISavePack SaveYourself()
    {
        return new SandboxManagerSave();
    }

    public class SandboxManagerSave : ISavePack
    {
        public void AfterLoad()
        {

        }

        public void BeforeSave()
        {

        }

        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(System.Collections.Generic.Dictionary<int, byte[]> data)
        {
            
        }
    }
}
