/*
 * Rates a special order against a cake, which may be null, and packs the result into checkout
 * data. It tests each requirement, sums the penalties of the failed ones and subtracts them from
 * the cake's score. It then turns the cake's portion count into reaction counts, with some random
 * spread. If the resulting score is 0, both the bake-bucks and perk-point rewards are set to 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow
{
	public class BakingSpecialOrderReceiver
	{
		/// <summary>
		/// The portion count used when there is no cake. It gives 16 base and 10 additional
		/// reactions.
		/// </summary>
		private static int NullCakeSlices => 20;

		public static BakingSpecialOrderCheckoutData RateSpecialOrder(IBakingSpecialOrderRead bakingSpecialOrder, Cake cake)
		{
			List<BakingSpecialOrderRequirement> failedRequirements = GetFailedRequirements(bakingSpecialOrder, cake);
			int score = GetOverallCakeBakedScore(cake);
			int portionCount = GetOverallCakePortionCount(cake);
			int penaltyPoints = GetOrderPenaltyPoints(failedRequirements, cake);
			// The clamp keeps the customer score between 0 and the base score. For example, a
			// score of 80 with a penalty of 30 gives 50, and a penalty of 100 gives 0.
			int customerScore = Mathf.Clamp(score - penaltyPoints, 0, score);
			// For example, 12 portions give RoundToInt(9.6) = 10 base and RoundToInt(6.0) = 6
			// additional reactions. Unity rounds a .5 result to the even integer.
			int baseOrderPortion = Mathf.RoundToInt(portionCount * 0.8f);
			int additionalOrderPortion = Mathf.RoundToInt(portionCount * 0.5f);
			int bakeBucksReward = bakingSpecialOrder.BakeBucksReward;
			// A score of 0 cancels the rewards. With a null cake the score is always 0, so a
			// missing cake never earns anything.
			bakeBucksReward = ((customerScore != 0) ? bakeBucksReward : 0);
			int perkPointsRewardForSpecialOrder = Game.Configurations.Baking.Perks.GetPerkPointsRewardForSpecialOrder(Game.Services.GetService<BakingService>().PlayerStats.CurrentTier);
			perkPointsRewardForSpecialOrder = ((customerScore != 0) ? perkPointsRewardForSpecialOrder : 0);
			BakingSpecialOrderCheckoutData bakingSpecialOrderCheckoutData = new BakingSpecialOrderCheckoutData(bakingSpecialOrder.OrderUniqueID, failedRequirements);
			bakingSpecialOrderCheckoutData.SetOrderReactions(GetOrderReactions(customerScore, baseOrderPortion, additionalOrderPortion));
			bakingSpecialOrderCheckoutData.SetRewards(bakeBucksReward, perkPointsRewardForSpecialOrder);
			bakingSpecialOrderCheckoutData.SetOrderCakeBaseScore(score);
			bakingSpecialOrderCheckoutData.SetOrderCakeCustomerScore(customerScore);
			bakingSpecialOrderCheckoutData.SetCakeDelivered(cake != null);
			return bakingSpecialOrderCheckoutData;
		}

		/// <summary>
		/// First adds additionalOrderPortion reactions of the type for the exact score. Then it
		/// adds one reaction per base portion, each at a randomly shifted score. The total count is
		/// base plus additional.
		/// </summary>
		private static Dictionary<SocialReactionType, int> GetOrderReactions(int baseCakeScore, int baseOrderPortion, int additionalOrderPortion)
		{
			Dictionary<SocialReactionType, int> reactionCounts = new Dictionary<SocialReactionType, int>();
			IncreaseReactionCountByCakeScore(ref reactionCounts, baseCakeScore, additionalOrderPortion);
			int orderBaseCakeScoreFluctuation = Game.Configurations.Baking.SpecialOrders.OrderBaseCakeScoreFluctuation;
			for (int i = 0; i < baseOrderPortion; i++)
			{
				// Unity's int Random.Range leaves out its maximum, so the shift runs from -f up to
				// f-1. The clamp then keeps the score within 0 to 100.
				int cakeScore = baseCakeScore + Random.Range(-orderBaseCakeScoreFluctuation, orderBaseCakeScoreFluctuation);
				cakeScore = Mathf.Clamp(cakeScore, 0, 100);
				IncreaseReactionCountByCakeScore(ref reactionCounts, cakeScore, 1);
			}
			return reactionCounts;
		}

		/// <summary>
		/// Adds the key if it is missing, otherwise adds to its count. A count of 0 still creates
		/// the key with value 0.
		/// </summary>
		private static void IncreaseReactionCountByCakeScore(ref Dictionary<SocialReactionType, int> target, int cakeScore, int reactionCount)
		{
			SocialReactionType reactionTypeByCakeScore = Game.Configurations.Baking.SpecialOrders.GetReactionTypeByCakeScore(cakeScore);
			if (!target.ContainsKey(reactionTypeByCakeScore))
			{
				target.Add(reactionTypeByCakeScore, reactionCount);
			}
			else
			{
				target[reactionTypeByCakeScore] += reactionCount;
			}
		}

		private static List<BakingSpecialOrderRequirement> GetFailedRequirements(IBakingSpecialOrderRead bakingSpecialOrder, Cake cake)
		{
			List<BakingSpecialOrderRequirement> failedRequirements = new List<BakingSpecialOrderRequirement>();
			foreach (BakingSpecialOrderRequirement orderRequirement in bakingSpecialOrder.OrderRequirements)
			{
				// The requirement receives the cake even when it is null, so each requirement
				// decides how to treat a missing cake.
				if (!orderRequirement.CakeMeetsRequirement(cake))
				{
					failedRequirements.Add(orderRequirement);
				}
			}
			return failedRequirements;
		}

		private static int GetOrderPenaltyPoints(List<BakingSpecialOrderRequirement> failedRequirements, Cake cake)
		{
			int penaltyPoints = 0;
			foreach (BakingSpecialOrderRequirement failedRequirement in failedRequirements)
			{
				penaltyPoints += failedRequirement.CalculatePenaltyPoints(cake);
			}
			return penaltyPoints;
		}

		private static int GetOverallCakeBakedScore(Cake cake)
		{
			if (cake == null)
			{
				return 0;
			}
			return Mathf.RoundToInt(cake.Score);
		}

		/// <summary>
		/// Rounds the cake's portion count to an int. With no cake it returns the fixed
		/// NullCakeSlices value.
		/// </summary>
		private static int GetOverallCakePortionCount(Cake cake)
		{
			if (cake == null)
			{
				return NullCakeSlices;
			}
			return Mathf.RoundToInt(cake.WholeStackCurrentRoundedPortionCount);
		}
	}
}
