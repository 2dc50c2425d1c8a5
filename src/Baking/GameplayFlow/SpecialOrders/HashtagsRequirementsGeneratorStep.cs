/*
 * With probability hashtagsRequirementProbability, picks hashtags from one configured category and
 * wraps them in a single hashtags requirement. The target count is sampled from a curve capped at
 * the category's size. Random candidates are then drawn without replacement. A candidate is kept
 * only if it is not excluded, not already chosen, and not a second exclusive hashtag. Rejections
 * can leave fewer hashtags than the target, even none.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;
using System.Linq;

namespace Baking.GameplayFlow.SpecialOrders
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "HashtagsRequirementsGeneratorStep", menuName = "Baking/Special Orders/Hashtags Requirements Step")]
	public class HashtagsRequirementsGeneratorStep : RequirementsGeneratorStep
	{
		[SerializeField] private float hashtagsRequirementProbability;
		[SerializeField] private int bakeBucksReward;
		[SerializeField] private int penaltyValue;
		[SerializeField] private string hashtagCategory;
		[SerializeField] private List<string> exclusiveHashtags;
		[SerializeField] private List<string> excludedHashtags;
		[SerializeField] private AnimationCurve hashtagCountProbabilityCurve;

		public override List<BakingSpecialOrderRequirement> CreateRequirementsInstances(List<BakingSpecialOrderRequirement> currentRequirements)
		{
			if (GetRandom01() >= hashtagsRequirementProbability)
			{
				return new List<BakingSpecialOrderRequirement>();
			}

			var allAvailableHashtags = new List<string>(Game.Configurations.Baking.HashtagsConfiguration.GetCategoryData(hashtagCategory).AvailableHashtags.Keys);
			var selectedHashtags = new List<string>();
			var hashtagsCount = SampleProbabilityCurve(hashtagCountProbabilityCurve, allAvailableHashtags.Count);
			// Each draw removes the candidate whether or not it is kept, so the loop runs at most
			// once per hashtag in the category. Example: 5 hashtags, target 3, two of them
			// excluded: at most 3 are kept.
			while (selectedHashtags.Count < hashtagsCount && allAvailableHashtags.Count > 0)
			{
				var hashtag = allAvailableHashtags.RandomElement();
				allAvailableHashtags.Remove(hashtag);
				if (IsHashtagValid(hashtag, selectedHashtags))
				{
					selectedHashtags.Add(hashtag);
				}
			}

			return new List<BakingSpecialOrderRequirement>() { new BakingSpecialOrderHashtagsRequirement(penaltyValue, bakeBucksReward, selectedHashtags) };
		}

		private bool IsHashtagValid(string hashtag, List<string> selectedHashtags)
		{
			if (selectedHashtags.Contains(hashtag) || IsHashtagExcluded(hashtag))
			{
				return false;
			}

			// At most one exclusive hashtag per requirement: once one is selected, later exclusive
			// ones are rejected while non-exclusive ones still pass.
			if (IsAnyHashtagExclusive(selectedHashtags) && IsHashtagExclusive(hashtag))
			{
				return false;
			}

			return true;
		}

		private bool IsAnyHashtagExclusive(IReadOnlyList<string> hashtags)
		{
			foreach (var hashtag in hashtags)
			{
				if (IsHashtagExclusive(hashtag))
				{
					return true;
				}
			}

			return false;
		}

		private bool IsHashtagExclusive(string hashtag)
		{
			return exclusiveHashtags.Contains(hashtag);
		}

		private bool IsHashtagExcluded(string hashtag)
		{
			return excludedHashtags.Contains(hashtag);
		}
	}
}
