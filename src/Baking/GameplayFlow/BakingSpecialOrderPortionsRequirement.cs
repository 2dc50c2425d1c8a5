/*
 * Checks that a cake stack's rounded portion count falls within an inclusive minimum and maximum,
 * and scores misses by how far outside the range the count lands. The penalty table maps a
 * distance threshold to points, and CalculatePenaltyPoints picks the largest points among the
 * thresholds the distance has reached. Equality and hashing use only the two bounds on top of the
 * base type check, so the penalty table and reward do not affect them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using WanzyeeStudio.Json;
using UnityEngine;

namespace Baking.GameplayFlow
{
	[System.Serializable]
	public class BakingSpecialOrderPortionsRequirement : BakingSpecialOrderRequirement
	{
		[JsonConverter(typeof(DictionaryConverter))]
		[JsonProperty]
		private Dictionary<int, int> penaltyValues;
		
		[JsonProperty]
		private int bakeBucksReward;
		
		[JsonProperty]
		private int minimumPortionCount;
		
		[JsonProperty]
		private int maximumPortionCount;

		[JsonIgnore]
		public int MinimumPortionCount
		{
			get { return minimumPortionCount; }
		}

		[JsonIgnore]
		public int MaximumPortionCount
		{
			get { return maximumPortionCount; }
		}

		public BakingSpecialOrderPortionsRequirement()
		{
		}

		public BakingSpecialOrderPortionsRequirement(Dictionary<int, int> penaltyValues, int bakeBucksReward, int minimumPortionCount, int maximumPortionCount)
		{
			this.penaltyValues = penaltyValues;
			this.bakeBucksReward = bakeBucksReward;
			this.minimumPortionCount = minimumPortionCount;
			this.maximumPortionCount = maximumPortionCount;
		}

		public override int CalculatePenaltyPoints(Cake cake)
		{
			int penaltyValue = 0;
			// A null cake counts as 0 portions, so the shortfall equals the minimum.
			float cakePortions = cake?.WholeStackCurrentRoundedPortionCount ?? 0;

			// Each side keeps only a negative difference, turned positive. FloorToInt makes any
			// fractional shortfall count fully: 3.5 portions against a minimum of 4 floors -0.5 to
			// -1 and gives a distance of 1.
			int lowerDifference = Mathf.FloorToInt(cakePortions - minimumPortionCount);
			lowerDifference = lowerDifference < 0 ? Mathf.Abs(lowerDifference) : 0;
			int upperDifference = Mathf.FloorToInt(maximumPortionCount - cakePortions);
			upperDifference = upperDifference < 0 ? Mathf.Abs(upperDifference) : 0;

			// With min 4, max 8 and 10 portions, lower is 0 and upper is 2, so the distance is 2;
			// a table of {1:10, 2:25, 3:50} then gives 25. A count inside the range gives distance
			// 0, so only keys of 0 or less can apply.
			int absoluteDifference = Mathf.Max(lowerDifference, upperDifference);

			foreach (var infractionPair in penaltyValues)
			{
				// Make sure the infraction in question has been exceeded or reached and it's the greatest penalty one
				if (infractionPair.Key <= absoluteDifference && infractionPair.Value > penaltyValue)
				{
					penaltyValue = infractionPair.Value;
				}
			}

			return penaltyValue;
		}

		public override int CalculateBakeBucksReward()
		{
			return bakeBucksReward;
		}

		public override bool CakeMeetsRequirement(Cake cake)
		{
			return cake != null && CakePortionsAreCorrect(cake);
		}
		
		public override string GetDescription()
		{
			return (base.GetDescription() ?? "") +
			       $"Minimum portion: {minimumPortionCount}\nMaximumPortionCount: {maximumPortionCount}";
		}
		
		public override bool Equals(object obj)
		{
			return Equals(obj as BakingSpecialOrderPortionsRequirement);
		}
		
		public bool Equals(BakingSpecialOrderPortionsRequirement requirement)
		{
			if ((object) requirement == null)
			{
				return false;
			}
			
			if (ReferenceEquals(this, requirement))
			{
				return true;
			}
			
			if (GetType() != requirement.GetType())
			{
				return false;
			}
			
			return minimumPortionCount == requirement.minimumPortionCount &&
			       maximumPortionCount == requirement.MaximumPortionCount &&
			       base.Equals(requirement);
		}
		
		public static bool operator == (BakingSpecialOrderPortionsRequirement lhs, BakingSpecialOrderPortionsRequirement rhs)
		{
			if ((object) lhs == null)
			{
				if ((object) rhs == null)
				{
					// Null == null => True
					return true;
				}

				// Only the left side is null = false
				return false;
			}
			// Equals handles the case of null on right side
			return lhs.Equals(rhs);
		}
		
		public static bool operator != (BakingSpecialOrderPortionsRequirement lhs, BakingSpecialOrderPortionsRequirement rhs)
		{
			return !(lhs == rhs);
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode() ^ (minimumPortionCount ^ maximumPortionCount);
		}
		
		private bool CakePortionsAreCorrect(Cake cake)
		{
			float cakePortions = cake.WholeStackCurrentRoundedPortionCount;
			// Both bounds are inclusive, so 4 and 8 portions pass for a range of 4 to 8.
			return minimumPortionCount <= cakePortions && MaximumPortionCount >= cakePortions;
		}
	}
}
