/*
 * Completes a quest step when the recipes app on the phone shows a recipe's details view and the
 * recipe passes the filters. Progress is polled through Check, and Apply only reports the optional
 * quest.
 */
using Baking.GUI.PhoneUI;
using Pizza;
using Pizza.GUI.PhoneUI;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCOpenPhoneRecipeDetailsView : CSQuestCondition
    {
        [SerializeField] private bool allowDoughRecipe;
        [SerializeField] private bool allowSauceRecipe;
        [SerializeField] private bool requireConcreteRecipe;
        [SerializeField] private int requiredConcreteRecipeID;
        [SerializeField] private bool createQuest;
        [SerializeField] private string textLocalizationKey;
        [SerializeField] private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }
        }

        public override bool Check()
        {
            if (IsCorrectRecipeDetailsOpened())
            {
                FinishQuests();
                return true;
            }

            return false;
        }

        private bool IsCorrectRecipeDetailsOpened()
        {
            if (PhoneController.Me?.CurrentApp is PizzaRecipesApp recipesApp && recipesApp.CurrentView is RecipeDetailsView recipeDetailsView)
            {
                // The concrete-recipe filter runs first and can only reject; the recipe still
                // needs one of the allowed kinds to pass.
                if (requireConcreteRecipe && requiredConcreteRecipeID != recipeDetailsView.Recipe.ID)
                {
                    return false;
                }

                // With both allow flags false nothing passes. Example: with allowSauceRecipe set
                // and requireConcreteRecipe set to ID 2, an open sauce recipe with ID 2 returns
                // true, while a dough recipe with ID 2 returns false.
                if (allowDoughRecipe && recipeDetailsView.Recipe is PizzaDoughRecipe)
                {
                    return true;
                }

                if (allowSauceRecipe && recipeDetailsView.Recipe is PizzaSauceRecipe)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
