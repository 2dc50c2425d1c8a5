using Recipes;
using Recipes.Scoring;

namespace CS.GUI
{
	/// <summary>
	/// Dish analyzer perk window: scores the dish on the checkout as the chosen recipe, without
	/// serving it, and shows the stars and mistakes. The player stays at the checkout after closing.
	/// </summary>
	public class GUIDishAnalyzer : GUIDishSummaryWithMistakes
	{
		public void OpenWindow(Recipe r)
		{
			RecipeScoreData scoreData = RecipeScoreCalculator.CalculateRecipeScore(r, CheckoutStand.Me.currentContainer, false, false);
			OpenWindow(scoreData, r);
		}

		public override void CloseWindow()
		{
			bool duringCheckout = CheckoutStand.Me.DuringCheckout;
			base.CloseWindow();
			CheckoutStand.Me.DuringCheckout = duringCheckout;
		}
	}
}
