/*
 * Quest condition that finishes when the phone pins a recipe that passes the configured filters.
 * Apply may post the quest text, subscribes to the phone's pin event and tests the element that is
 * already pinned, so an earlier pin counts. Without a phone controller the step finishes
 * immediately. TryFinishQuest rejects dough and sauce recipes unless they are allowed and, when
 * required, any ID other than the set one.
 */
using Baking.GUI.PhoneUI;
using Pizza;
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
	public class CSQCPizzaRecipePinned : CSQuestCondition
	{
		[SerializeField] private bool allowDoughRecipe = false;
		[SerializeField] private bool allowSauceRecipe = false;
		[SerializeField] private bool requireConcreteRecipe = false;
		[SerializeField] private int requiredConcreteRecipeID = 0;
		[SerializeField] private bool createQuest = false;
		[SerializeField] private string textLocalizationKey = default;
		[SerializeField] private string[] textParametersLocalizationKeys = default;

		public override void Apply()
		{
			base.Apply();

			if (createQuest == true)
			{
				createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
			}

			if (PhoneController.Me == null)
			{
				FinishQuests();
				
				return;
			}

			PhoneController.Me.ElementPinned += HandleOnRecipePinned;

			// Try finish quests at activation.
			TryFinishQuest(PhoneController.Me.PinnedElement);
		}

		protected virtual void OnDisable()
		{
			if (PhoneController.Me != null)
			{
				PhoneController.Me.ElementPinned -= HandleOnRecipePinned;
			}
		}

		private void HandleOnRecipePinned(IPhonePinnable recipe)
		{
			TryFinishQuest(recipe);
		}

		private void TryFinishQuest(IPhonePinnable recipe)
		{
			// Nothing pinned at activation arrives here as null and is ignored.
			if (recipe == null)
			{
				return;
			}

			if (allowDoughRecipe == false && recipe is PizzaDoughRecipe)
			{
				return;
			}

			if (allowSauceRecipe == false && recipe is PizzaSauceRecipe)
			{
				return;
			}

			// The type checks run first. With requiredConcreteRecipeID 5, a sauce recipe with ID 5
			// is still rejected unless allowSauceRecipe is set.
			if (requireConcreteRecipe == true && recipe.ID != requiredConcreteRecipeID)
			{
				return;
			}

			// Unsubscribe to events, we don't need them anymore.
			PhoneController.Me.ElementPinned -= HandleOnRecipePinned;

			FinishQuests();
		}
	}
}
