/*
 * Fills one guest's row of the dinner summary from a dish score: face and preferred-product icon
 * from the guest whose unique ID matches the dish ID, recipe icon and unlock fame, preference
 * fulfilled or failed markers, dish score and taste bar. The complaints button opens the shared
 * complaints window with this dish's recipe score data and the face sprite, and is made
 * non-interactable when there is no score data.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChristmasDinnerGuestSummaryUI : MonoBehaviour
{
    public Button ComplaintsButton => complaintsButton;

    [SerializeField] private Image face;
    [SerializeField] private Image preference;
    [SerializeField] private Image recipeIcon;
    [SerializeField] private List<GameObject> preferenceFulfilledObjects;
    [SerializeField] private List<GameObject> preferenceFailedObjects;
    [SerializeField] private TextMeshProUGUI recipeUnlockLevel;
    [SerializeField] private TextMeshProUGUI score;
    [SerializeField] private Image qualityBar;
    [SerializeField] private Button complaintsButton;

    private ChristmasDinnerGuestComplaintsUI guestComplaints;
    private Recipes.RecipeScoreData recipeScoreData;

    public void Initialize(ChristmasDinnerDishScoreData dishScoreData, ChristmasDinnerGuestComplaintsUI guestComplaints)
    {
        // Each ?. turns a missing manager or module into null, which is logged and leaves the
        // row's visuals as they were.
        var guest = LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me?.ChristmasDinnerModules?.Get<ChristmasDinnerGuestsManager>()?.GetChristmasDinnerGuestByUniqueID(dishScoreData.DishData.ID);
        if(guest == null)
        {
            Debug.LogError("ChristmasDinnerGuest is null!");
            return;
        }

        face.sprite = guest.ChristmasDinnerGuestFace;
        preference.sprite = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(guest.PreferredProductID).icon;
        // Without a recipe the icon and unlock level keep their previous values.
        if(dishScoreData.DishData.Recipe != null)
        {
            recipeIcon.sprite = dishScoreData.DishData.Recipe.image;
            recipeUnlockLevel.text = dishScoreData.DishData.Recipe.UnlockFame.ToString();
        }
        // The two lists are toggled as opposites, so only the matching set of markers is visible.
        for(int i = 0; i < preferenceFulfilledObjects.Count; i++)
        {
            preferenceFulfilledObjects[i].SetActive(dishScoreData.WasGuestPreferenceFulfilled);
        }
        for(int i = 0; i < preferenceFailedObjects.Count; i++)
        {
            preferenceFailedObjects[i].SetActive(!dishScoreData.WasGuestPreferenceFulfilled);
        }
        score.text = dishScoreData.DishScore.ToString();
        // TasteScore goes straight into fillAmount, which Unity clamps to 0–1; for example 0.75
        // fills three quarters of the bar.
        qualityBar.fillAmount = dishScoreData.TasteScore;

        recipeScoreData = dishScoreData.RecipeScoreData;
        if(recipeScoreData == null)
        {
            // Returning here skips storing guestComplaints and wiring the click handler.
            complaintsButton.interactable = false;
            return;
        }

        // Removing first stops re-initialization from adding a second ShowComplaintsWindow
        // handler.
        complaintsButton.onClick.RemoveAllListeners();
        complaintsButton.onClick.AddListener(ShowComplaintsWindow);
        this.guestComplaints = guestComplaints;
    }

    private void ShowComplaintsWindow()
    {
        guestComplaints.OpenWindow(recipeScoreData, face.sprite);
    }
}
