/*
 * Shows a summary window for one cooked dish: its name key, its picture, a star mask filled by the
 * final score, and the mistakes panel. OpenWindow pauses game time and fills each part from the
 * score data and the recipe. It then links controller navigation across the mistake panel's
 * selectables and the close button. CloseWindow resumes time and ends any checkout in progress, so
 * opening and closing are expected to come in pairs.
 */
using System.Collections.Generic;
using System.Linq;
using Recipes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
  public class GUIDishSummaryWithMistakes : GUIGenericWindow
  {
    [SerializeField] protected Image dishView;
    [SerializeField] protected AutoLocalizedText dishName;
    [SerializeField] protected GUIMistakesV2 mistakes;
    [SerializeField] protected Button closeButton;
    [Header("Results")]
    [SerializeField] protected Image starsMask;

    protected Recipes.RecipeScoreData recipeHistory;
    public void OpenWindow(Recipes.RecipeScoreData recipeHistory, Recipe recipe)
    {
      base.OpenWindow();
      Singleton<GameManager>.Me.PauseTime();
      this.recipeHistory = recipeHistory;
      SetName(recipe);
      SetImage(recipe);
      SetScore(recipeHistory.finalScore);
      ShowMistakes(recipeHistory.mistakes);
      SetupNavigation();
    }

    public override void CloseWindow()
    {
      base.CloseWindow();
      Singleton<GameManager>.Me.UnpauseTime();
      if (CheckoutStand.Me.DuringCheckout)
      {
        CheckoutStand.Me.DuringCheckout = false;
      }
    }

    protected void SetName(Recipe r)
    {
      // The text is set to a key built from the recipe ID; for example, ID 12 gives recipe_12.
      dishName.text = $"recipe_{r.ID}";
    }

    protected void SetImage(Recipe r)
    {
      dishView.sprite = r.image;
      // The image component is hidden when the recipe has no sprite, so no empty image is drawn.
      dishView.enabled = dishView.sprite != null;
    }

    protected virtual void SetScore(float finalScore)
    {
      // The score is used directly as the mask's fill fraction, which Unity keeps within 0..1; for
      // example, 0.6 shows 60% of the stars.
      starsMask.fillAmount = finalScore;
    }

    protected void ShowMistakes(Recipes.RecipeMistakesData recipeMistakes)
    {
      if (mistakes != null)
      {
        mistakes.Show();
        // Duplicate unwanted IDs are dropped first, so one product cannot take two of the
        // technical segment's three slots; for example, [5, 5, 7] becomes [5, 7].
        mistakes.SetMistakeGUI(
          recipeMistakes.worstTasteComponent,
          recipeMistakes.worstTechnicalComponent,
          recipeMistakes.worstTemperatureComponent,
          recipeMistakes.unwantedProductsIDs.Distinct().ToArray()
        );
      }
    }

    protected void SetupNavigation()
    {
      var selectables = new List<Selectable>();

      if (mistakes != null)
        selectables.AddRange(mistakes.GetSelectables());
      selectables.Add(closeButton);

      // With a joystick, the wait of fadeInTime comes before linking the list (mistakes first,
      // close button last) and before selecting the close button. With a mouse, automatic
      // navigation is turned off.
      if (Game.Input.JoystickControl)
      {
        Game.Coroutines.StartWaitForSecondsRealtime(() =>
        {
          selectables.ToArray().SetAutoNavigation(true, true);
          EventSystem.current.SetSelectedGameObject(closeButton.gameObject);
        }, fadeInTime);
      }
      else
      {
        selectables.ToArray().SetNoNavigation();
      }
    }
  }
}
