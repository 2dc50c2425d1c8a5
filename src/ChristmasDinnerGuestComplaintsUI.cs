/*
 * A popup showing one guest's face and the recipe's worst taste, technical and temperature
 * components plus unwanted products, opened from a guest row of the dinner summary. While it is
 * open it turns off navigation on the summary window's buttons so controller focus stays on OK,
 * and reselects OK whenever a joystick becomes the active controller. Closing restores automatic
 * navigation and selects the input system's default element.
 */
using CS.GUI;
using DarkTonic.MasterAudio;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class ChristmasDinnerGuestComplaintsUI : GUIGenericWindow
{
    [SerializeField] private Image guestFace;

    [SerializeField] private GUIMistakesV2 mistakes;

    [SerializeField] private Button okButton;

    [SerializeField] private ChristmasDinnerSummaryUI summaryUI;

    public void OpenWindow(Recipes.RecipeScoreData recipeScoreData, Sprite guestFaceSprite)
    {
        // A null score returns before base.OpenWindow, so the window never opens.
        if (recipeScoreData == null)
        {
            Debug.LogError("RecipeHistory is null!");
            return;
        }

        base.OpenWindow();

        guestFace.sprite = guestFaceSprite;
        mistakes.Show();

        // When mistakes is null, SetMistakeGUI is skipped.
        if (recipeScoreData.mistakes != null)
        {
            mistakes.SetMistakeGUI(recipeScoreData.mistakes.worstTasteComponent, recipeScoreData.mistakes.worstTechnicalComponent, recipeScoreData.mistakes.worstTemperatureComponent, recipeScoreData.mistakes.unwantedProductsIDs);
        }

        // Clearing first keeps repeated opens from stacking several CloseWindow handlers.
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(this.CloseWindow);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(okButton.gameObject);
        // Paired with the unsubscribe in CloseWindow.
        Game.Input.OnControllerChanged += MeOnOnControllerChanged;

        TurnOffParentButtonsNavigation(false);
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        
        Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(Game.Input.DefaultElementToSelect);
        TurnOffParentButtonsNavigation(true);
    }

    private void TurnOffParentButtonsNavigation(bool turnOn)
    {
        // One Navigation value is shared by every button: Automatic when restoring, None while the
        // popup is open.
        var nav = new Navigation();
        nav.mode = turnOn ? Navigation.Mode.Automatic : Navigation.Mode.None;
        summaryUI.ExitButton.navigation = nav;
        summaryUI.RestartButton.navigation = nav;
        summaryUI.LeaderboardsButton.navigation = nav;
        summaryUI.guestWindows.ForEach(x => x.ComplaintsButton.navigation = nav);
    }

    private void MeOnOnControllerChanged(ControllerType controllerType)
    {
        if(controllerType == ControllerType.Joystick)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(okButton.gameObject);
        }
    }
}
