/*
 * Fills the result screen for a won recipe and routes its two buttons. Return goes to the callback
 * given to Init; info opens the recipe details and, on leaving them, reopens the lottery view.
 * Prepare stores the data that ShowRecipeDetails later reads, so it must run before the info
 * button is used.
 */
using System;
using System.Collections.Generic;
using Sushi.GUI.Phone.RecipeDetails;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Gacha
{
    public class GUILotteryResult : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private Button returnButton;
        [SerializeField] private Button infoButton;
        [SerializeField] private SushiRecipesStars stars;
        [SerializeField] private AutoLocalizedTextMeshProUGUI recipeName;
        [SerializeField] private Image recipeIcon;
        [SerializeField] private List<RarityColors> colorsConfig;
        [SerializeField] private List<Graphic> coloredGraphics;

        private ResultScreenData data;

        public bool IsOpen {
            get => canvas.enabled;
            private set => canvas.enabled = value;
        }

        /// <summary>
        /// Adds listeners on every call, so it belongs in one-time setup.
        /// </summary>
        public void Init(UnityAction returnAction)
        {
            returnButton.onClick.AddListener(returnAction);
            infoButton.onClick.AddListener(ShowRecipeDetails);
        }

        public void Prepare(ResultScreenData data)
        {
            this.data = data;

            recipeName.text = data.NameLocId;
            recipeIcon.sprite = data.Icon;
            // The level is looked up through ResultScreenData on this read, so the stars show the
            // recipe's upgrade level at the moment Prepare runs.
            stars.SetAmount(data.Level);

            // Find returns null when no entry has this rarity; SetColorScheme then leaves the
            // previous colors in place.
            SetColorScheme(colorsConfig.Find(x => x.rarity == data.Rarity));
        }

        public void Hide() {
            IsOpen = false;
        }

        public void HandleJoystickInput()
        {
            if (Game.Input.UIAccept.GetButtonDown())
            {
                returnButton.onClick.Invoke();
            }
            
            if (Game.Input.UIAccept2.GetButtonDown(true, "DLC_Sushi_Gacha_Input_ShowDetails"))
            {
                infoButton.onClick.Invoke();
            }
        }

        private void SetColorScheme(RarityColors rarityColors)
        {
            var colors = rarityColors?.colors;
            if (colors == null)
            {
                return;
            }

            // Colors pair with graphics by index up to the shorter list: 3 colors and 5 graphics
            // recolor the first three graphics and leave the last two unchanged.
            for (var i = 0; i < colors.Count && i < coloredGraphics.Count; i++)
            {
                coloredGraphics[i].color = colors[i];
            }
        }

        private void ShowRecipeDetails()
        {
            RecipeDetailsView.Show(
                RecipeDetailsData.FromSushiRecipe(data.recipe, null),
                ReturnFromRecipeDetails
            );
        }

        private static void ReturnFromRecipeDetails()
        {
            Baking.GUI.PhoneUI.PhoneController.Me.ForceOpenApp<SushiGachaApp, LotteryAppView>();
        }

        [Serializable]
        private class RarityColors
        {
            public Rarity rarity;
            public List<Color> colors;
        }
    }
}
