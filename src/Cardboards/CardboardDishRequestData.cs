/*
 * Holds a source recipe with its own copies of the positive and negative requirement lists, and
 * filters either list by requirement type on request.
 */
using System;

namespace Cardboards
{
	using System.Collections.Generic;

	public class CardboardDishRequestData
	{
		public Recipe SourceRecipe { get; private set; }
		public List<BaseDishRequirement> PositiveRequirements { get; private set; }
		public List<BaseDishRequirement> NegativeRequirements { get; private set; }

		public CardboardDishRequestData(Recipe sourceRecipe,  List<BaseDishRequirement> positiveRequirements, List<BaseDishRequirement> negativeRequirements)
		{
			SourceRecipe = sourceRecipe;
			PositiveRequirements = new List<BaseDishRequirement>(positiveRequirements);
			NegativeRequirements = new List<BaseDishRequirement>(negativeRequirements);
		}

		public List<T> GetPositiveRequirementsOfType<T>() where T : BaseDishRequirement {
			return GetRequirementsOfType<T> (PositiveRequirements);
		}

		public List<T> GetNegativeRequirementsOfType<T>() where T : BaseDishRequirement {
			return GetRequirementsOfType<T> (NegativeRequirements);
		}

		/// <summary>
		/// IsAssignableFrom also matches subclasses. For T = BaseDishRequirement every entry is
		/// returned, while a concrete T returns only entries of that type or types derived from it,
		/// keeping their order.
		/// </summary>
		private List<T> GetRequirementsOfType<T>(List<BaseDishRequirement> requirements) where T : BaseDishRequirement
		{
			var resultRequirementsList = new List<T>();
			Type requrimentClassType = typeof(T);

			foreach (BaseDishRequirement requirement in requirements)
			{
				if (requrimentClassType.IsAssignableFrom(requirement.GetType())) {
					resultRequirementsList.Add (requirement as T);
				}
			}

			return resultRequirementsList;
		}
	}
}
