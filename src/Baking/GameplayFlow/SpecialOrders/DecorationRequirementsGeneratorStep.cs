/*
 * With probability decorationRequirementProbability, creates one decoration requirement from a
 * count sampled on a curve. A count of exactly one picks a single decoration ID from all
 * configured decorations, minus the excluded IDs. Any other count picks one hashtag from the
 * configured category, minus the excluded hashtags, and asks for that many decorations.
 * Requirements generated earlier are not consulted.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Baking.GameplayFlow.SpecialOrders
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "DecorationRequirementsGeneratorStep", menuName = "Baking/Special Orders/Decoration Requirements Step")]
	public class DecorationRequirementsGeneratorStep : RequirementsGeneratorStep
	{
		[SerializeField] private float decorationRequirementProbability;
		[SerializeField] private int bakeBucksReward;
		[SerializeField] private int penaltyValue;
		[SerializeField] private List<int> excludedDecorationItemsIDCollection;
		[SerializeField] private string decorationHashtagsCategory;
		[SerializeField] private List<string> excludedDecorationCategoryHashtags;
		[SerializeField] private AnimationCurve decorationCountProbabilityCurve;

		public override List<BakingSpecialOrderRequirement> CreateRequirementsInstances(List<BakingSpecialOrderRequirement> currentRequirements)
		{
			if (GetRandom01() >= decorationRequirementProbability)
			{
				return new List<BakingSpecialOrderRequirement>();
			}

			var decorationsCount = SampleProbabilityCurve(decorationCountProbabilityCurve);
			// Every other sampled value, including 0, goes to the hashtag branch.
			if (decorationsCount == 1)
			{
				int selectedDecorationID = GetAvailableDecorationIDCollection().RandomElement();
				return new List<BakingSpecialOrderRequirement>() { new BakingSpecialOrderDecorationRequirement(penaltyValue, bakeBucksReward, selectedDecorationID) };
			}

			string selectedHashtag = GetAvailableDecorationCategoryHashtags().RandomElement();
			return new List<BakingSpecialOrderRequirement>() { new BakingSpecialOrderDecorationRequirement(penaltyValue, selectedHashtag, decorationsCount) };
		}

		private List<int> GetAvailableDecorationIDCollection()
		{
			var availableDecorationIDCollection = new List<int>();
			// A fresh filtered list is built on every call, so changes to the configuration or the
			// exclusions apply to the next generation.
			foreach (int id in Game.Configurations.Baking.DecorationItems.AllDecorationsIDs)
			{
				if (!IsDecorationExcluded(id))
				{
					availableDecorationIDCollection.Add(id);
				}
			}

			return availableDecorationIDCollection;
		}

		private List<string> GetAvailableDecorationCategoryHashtags()
		{
			var availableDecorationHashtagsCollection = new List<string>();
			foreach (string hashtag in Game.Configurations.Baking.HashtagsConfiguration.GetCategoryData(decorationHashtagsCategory).AvailableHashtags.Keys)
			{
				if (!IsHashtagExcluded(hashtag))
				{
					availableDecorationHashtagsCollection.Add(hashtag);
				}
			}

			return availableDecorationHashtagsCollection;
		}

		/// <summary>
		/// Exclusions are matched by exact, case-sensitive string comparison.
		/// </summary>
		private bool IsHashtagExcluded(string hashtag)
		{
			return excludedDecorationCategoryHashtags.Contains(hashtag);
		}

		private bool IsDecorationExcluded(int decorationID)
		{
			return excludedDecorationItemsIDCollection.Contains(decorationID);
		}
	}
}
