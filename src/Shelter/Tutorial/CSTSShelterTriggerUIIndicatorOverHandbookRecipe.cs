/*
 * Places the indicator over a given recipe entry in the handbook's recipes view and triggers it.
 * While enabled as a setup element, it also keeps the indicator's visibility in step with the
 * handbook. The indicator hides while recipe details are displayed. On a view change, it is shown
 * only if the recipes view is current and show is set.
 */
namespace Shelter.Tutorial
{
	using Shelter.GUI.Handbook;
	using UnityEngine;

	public class CSTSShelterTriggerUIIndicatorOverHandbookRecipe : CSTSShelterTriggerUIIndicator
	{
		[SerializeField]
		private int recipeID;

		[SerializeField]
		private Vector3 offset;

		[SerializeField]
		private Vector3 rotation;

		private void OnEnable()
		{
			// Subscriptions are skipped for finale elements and when no handbook exists; OnDisable
			// checks the same conditions before unsubscribing.
			if (this.AtFinale == false && GUIHandbook.Me != null)
			{
				var view = GUIHandbook.Me.GetView<GUIHandbookRecipesView>();

				if (view != null)
					view.DetailsViewStateChanged += this.HandleDetailsTriggered;

				GUIHandbook.Me.ViewChanged += this.HandleViewChanged;
			}
		}

		private void HandleDetailsTriggered(bool isDisplayingDetails)
		{
			// Inverted, and it ignores the show flag: opening details hides the indicator and
			// closing them shows it.
			this.TriggerIndicator(!isDisplayingDetails);
		}

		private void OnDisable()
		{
			if (this.AtFinale == false && GUIHandbook.Me != null)
			{
				var view = GUIHandbook.Me.GetView<GUIHandbookRecipesView>();

				if (view != null)
					view.DetailsViewStateChanged -= this.HandleDetailsTriggered;

				GUIHandbook.Me.ViewChanged -= this.HandleViewChanged;
			}
		}

		private void HandleViewChanged()
		{
			this.TriggerIndicator(GUIHandbook.Me.CurrentView is GUIHandbookRecipesView && this.show);
		}

		public override void Apply()
		{
			this.FindIndicator();

			if (this.indicator == null)
			{
				return;
			}

			// If the recipes view is not current or the recipe position is not found, the
			// indicator keeps its previous transform but is still triggered.
			if (GUIHandbook.Me.CurrentView is GUIHandbookRecipesView view && view.GetRecipePosition(this.recipeID, out var itemPosition))
			{
				Transform indicatorTransform = this.indicator.transform;

				// The offset is added in world space to the element's position, and the rotation
				// replaces any earlier rotation with absolute Euler angles.
				indicatorTransform.position = itemPosition.position + this.offset;
				indicatorTransform.rotation = Quaternion.Euler(this.rotation);
			}

			this.TriggerIndicator(this.show);
		}
	}
}
