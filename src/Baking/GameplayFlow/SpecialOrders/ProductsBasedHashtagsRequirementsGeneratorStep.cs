/*
 * With probability hashtagsRequirementProbability, builds one hashtags requirement from hashtags
 * of products that are currently available. Products are visited in shuffled order, and each adds
 * at most one new hashtag from the desired categories. Products whose flags match a hashtag
 * already required by earlier hashtag requirements are skipped. Selection stops at the sampled
 * count or when products run out, so fewer hashtags may be returned.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Baking.GameplayFlow.SpecialOrders
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "ProductsBasedHashtagsRequirementsGeneratorStep", menuName = "Baking/Special Orders/Products Based Hashtags Requirements Step")]
	public class ProductsBasedHashtagsRequirementsGeneratorStep : RequirementsGeneratorStep
	{
		[SerializeField] private float hashtagsRequirementProbability;
		[SerializeField] private int bakeBucksReward;
		[SerializeField] private int penaltyValue;
		[SerializeField] private List<string> desiredHashtagCategories;
		[SerializeField] private AnimationCurve hashtagCountProbabilityCurve;
		
		/// <summary>
		/// Working state shared with the helper methods and reset at the start of each generation,
		/// so generations on one instance must not overlap.
		/// </summary>
		private HashSet<string> CurrentRequirementsSelectedHashtags { get; set; }
		private List<string> SelfSelectedHashtags { get; set; }

		public override List<BakingSpecialOrderRequirement> CreateRequirementsInstances(List<BakingSpecialOrderRequirement> currentRequirements)
		{
			if (GetRandom01() >= hashtagsRequirementProbability)
			{
				return new List<BakingSpecialOrderRequirement>();
			}

			var requestedHashtagsCount = SampleProbabilityCurve(hashtagCountProbabilityCurve);
			SelfSelectedHashtags = new List<string>();
			CurrentRequirementsSelectedHashtags = GetCurrentRequirementsHashtagNames(currentRequirements);
			// Shuffles a copy, leaving the sequence returned by GetAvailableProductsIDs in its own
			// order.
			var allAvailableProductIDs = new List<int>(ProductsManager.Me.GetAvailableProductsIDs());
			allAvailableProductIDs.Shuffle();
			foreach (var availableProductID in allAvailableProductIDs)
			{
				if (TryGetProductCorrectHashtag(availableProductID, out var hashtagName))
				{
					SelfSelectedHashtags.Add(hashtagName);
				}

				// Checked after every product, including products that added nothing; with a
				// requested count of 0 or less, the first product can still add one hashtag before
				// the loop breaks.
				if (SelfSelectedHashtags.Count >= requestedHashtagsCount)
				{
					break;
				}
			}

			return new List<BakingSpecialOrderRequirement>() { new BakingSpecialOrderHashtagsRequirement(penaltyValue, bakeBucksReward, SelfSelectedHashtags) };
		}

		private bool TryGetProductCorrectHashtag(int productID, out string hashtagName)
		{
			hashtagName = string.Empty;
			if (AreProductFlagsConflictWithHashtags(productID))
			{
				return false;
			}

			foreach (var hashtag in Game.Configurations.Baking.Products.FindProductHashtags(productID))
			{
				// Takes the product's first matching hashtag; duplicates are avoided only within
				// this step's own picks, not against hashtags from earlier requirements.
				if (IsHashtagInDesiredCategory(hashtag.Hashtag) && !SelfSelectedHashtags.Contains(hashtag.Hashtag))
				{
					hashtagName = hashtag.Hashtag;
					return true;
				}
			}

			return false;
		}

		private bool AreProductFlagsConflictWithHashtags(int productID)
		{
			foreach (string flag in Game.Configurations.Baking.Products.GetProductFlags(productID))
			{
				// Product flags are compared directly with hashtag names, so a product flagged
				// with an already-required hashtag contributes nothing.
				if (CurrentRequirementsSelectedHashtags.Contains(flag))
				{
					return true;
				}
			}

			return false;
		}

		private bool IsHashtagInDesiredCategory(string hashtagName)
		{
			return desiredHashtagCategories.Contains(Game.Configurations.Baking.HashtagsConfiguration.GetHashtagCategory(hashtagName));
		}

		private HashSet<string> GetCurrentRequirementsHashtagNames(List<BakingSpecialOrderRequirement> currentRequirements)
		{
			var hashtagList = new HashSet<string>();
			var requirements = this.FindRequirements<BakingSpecialOrderHashtagsRequirement>(currentRequirements);
			foreach (var currentRequirement in requirements)
			{
				foreach (var hashtag in currentRequirement.Hashtags)
				{
					hashtagList.Add(hashtag);
				}
			}

			return hashtagList;
		}
	}
}
