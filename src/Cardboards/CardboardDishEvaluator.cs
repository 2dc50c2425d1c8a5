namespace Cardboards
{
	using System.Collections.Generic;

	public class CardboardDishEvaluator
	{
		private CardboardsConfiguration CardboardsConfiguration { get; set; }

		public CardboardDishEvaluator(CardboardsConfiguration cardboardsConfiguration)
		{
			CardboardsConfiguration = cardboardsConfiguration;
		}

		/// <summary>
		/// Starts at 100, minus 10 for each liked requirement missed and minus 20 for each disliked
		/// one present. Example: 2 missed and 1 present give 60. There is no floor, so the score
		/// can go below zero.
		/// </summary>
		public int EvaluateDish(
			Recipe recipe, 
			List<BaseDishRequirement> positiveRequirements,
			List<BaseDishRequirement> negativeRequirements
		)
		{
			int dishPrestige = 100;

			// Logic to lower the score when requirements are not met
			foreach (var requirement in positiveRequirements)
			{
				if (!requirement.DishMeetRequirements(recipe))
				{
					dishPrestige -= 10;
				}
			}

			// Logic to lower the score when negative requirements are met (these should not be met)
			foreach (var requirement in negativeRequirements)
			{
				if (requirement.DishMeetRequirements(recipe))
				{
					dishPrestige -= 20;
				}
			}

			return dishPrestige;
		}
	}
}
