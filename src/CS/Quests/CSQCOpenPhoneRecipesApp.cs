/*
 * Completes a quest step when the phone's recipes app shows its recipe list switched to an allowed
 * kind, dough or sauce. Apply checks once so that a list already on screen counts; after that the
 * state is polled through Check.
 */
using Baking.GUI.PhoneUI;
using Pizza.GUI.PhoneUI;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCOpenPhoneRecipesApp : CSQuestCondition
    {
        [SerializeField] private bool allowDoughRecipes;
        [SerializeField] private bool allowSauceRecipes;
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

            if (IsCurrentViewCorrect())
            {
                FinishQuests();
            }
        }

        public override bool Check()
        {
            if (IsCurrentViewCorrect())
            {
                FinishQuests();
                return true;
            }

            return false;
        }

        private bool IsCurrentViewCorrect()
        {
            // The as-cast and the null-conditionals turn a missing controller, another app or
            // another view into a failed pattern, which gives false.
            if ((PhoneController.Me?.CurrentApp as PizzaRecipesApp)?.CurrentView is RecipesListView recipesListView)
            {
                // Either allowed kind is enough, and with both flags false the method returns
                // false.
                if (recipesListView != null && allowDoughRecipes && recipesListView.IsInDoughRecipesView)
                {
                    return true;
                }
                
                if (recipesListView != null && allowSauceRecipes && recipesListView.IsInSauceRecipesView)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
