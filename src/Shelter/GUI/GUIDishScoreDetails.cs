/*
 * Fills the dish score panel from one checkout score: name, image, stars, radiation and mistakes.
 * Awake wires each mistake image's hover tooltip first, then SetData can refill everything any
 * number of times. Passing null for the requirement switches the panel to plain good/bad radiation
 * icons.
 */
using System;
using CS.GUI;
using Recipes;
using Recipes.Scoring;
using Shelter.Requirements;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class GUIDishScoreDetails : MonoBehaviour
    {
        [Header("Header")]
        [SerializeField] private TMP_Text dishNameText;
        
        [Header("Score")]
        [SerializeField] private Image dishImage;
        [SerializeField] private GUIShelterStars starsGui;
        [SerializeField] private TMP_Text recipeRadiationText;
        [SerializeField] private GUIRadiationChangeMeter guiRadChangeMeter;
        [SerializeField] private Image goodRadiationScoreImg;
        [SerializeField] private Image badRadiationScoreImg;
        
        [Header("Mistakes")]
        [SerializeField] GUIMistakes guiMistakes;
        
        public GUIMistakes Mistakes => guiMistakes;

        void Awake()
        {
            // Each image gets its own index, so hovering slot i asks for info entry i; all three
            // groups share one HideInfo on leave.
            SetupMistakeElements(Mistakes.TasteImages, Mistakes.ShowTasteInfo);
            SetupMistakeElements(Mistakes.TechnicalImages, Mistakes.ShowTechnicalInfo);
            SetupMistakeElements(Mistakes.TemperatureImages, Mistakes.ShowTemperaturInfo);
        }

        public void SetData(ShelterCheckoutDishScore dishScore, ShelterFaction faction, DishRequirement dishRequirement, FactionOrder factionOrder)
        {
            dishNameText.text = Localization.Get(dishScore.Recipe);
            dishImage.sprite = dishScore.Recipe?.image;
            // Stars are adjusted against the requirement by the checkout service rather than read
            // straight off the score.
            var stars = Game.CurrentShelterGameService.CheckoutService.GetAdjustedDishStars(dishScore, dishRequirement);
            starsGui.SetCount(stars);
            
            // Shows the dish's radiation over the recipe's calculated value in two colours, e.g. 3
            // against 5 reads "3/5".
            recipeRadiationText.text = $"<color=#F6CF6E>{dishScore.Radiation}</color><color=#886733>/{RadiationCalculator.Calculate(dishScore.Recipe)}</color>";
            guiRadChangeMeter.Set(faction, dishRequirement?.Owner, factionOrder, dishScore.Radiation);
            // Both icons need a null requirement, and IsRecipeRadiationCorrect turns on at most
            // one of them.
            badRadiationScoreImg.enabled = dishRequirement == null && dishScore.IsRecipeRadiationCorrect == false;
            goodRadiationScoreImg.enabled = dishRequirement == null && dishScore.IsRecipeRadiationCorrect == true;
            var checkDishForPreference = ShelterCheckoutService.GetUnwantedProducts(dishScore, dishRequirement) ;
            var score = dishScore.mistakes;

            // Unwanted products come from the service check, or from the score's stored IDs when
            // that check returns null.
            Mistakes.SetMistakeGUI(score.worstTasteComponent?.ComponentBasicData.ComponentID.ToString(), score.worstTasteComponent?.Worst3Tastes,
                                        score.worstTechnicalComponent?.ComponentBasicData.ComponentID.ToString(), score.worstTechnicalComponent?.Worst3Technics,
                                            score.worstTemperatureComponent?.ComponentBasicData.ComponentID.ToString(), score.worstTemperatureComponent?.Worst3Temperatures, 
                                                checkDishForPreference == null ? score.unwantedProductsIDs : checkDishForPreference);

            Mistakes.Show();
        }

        void SetupMistakeElements(GUIMistakeElement[] elements, Action<int> hoverAction)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i].SetTooltipActions(hoverAction, i, Mistakes.HideInfo);
            }
        }
    }
}
