/*
 * Requirement that the cakes of a stack show exactly UniqueColourCount distinct coverings. Each
 * cake's top and side coverings are sorted into three sets. Customizable coverings count by
 * colour, and predefined icings and predefined frostings count by configuration ID. The sizes of
 * the three sets must add up to the target. Penalty and reward are fixed configured values, and
 * equality and hashing add the count to the base requirement's.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow.SpecialOrders
{
	[Serializable]
	public class BakingSpecialOrderColourRequirement : BakingSpecialOrderRequirement
	{
		[JsonProperty]
		private int penaltyValue;
		[JsonProperty]
		private int bakeBucksReward;
		[JsonProperty]
		private int uniqueColourCount;

		[JsonIgnore]
		public int UniqueColourCount { get => uniqueColourCount; }

		public BakingSpecialOrderColourRequirement() { }
		public BakingSpecialOrderColourRequirement(int penaltyValue, int bakeBucksReward, int uniqueColourCount)
			: base()
		{
			this.penaltyValue = penaltyValue;
			this.bakeBucksReward = bakeBucksReward;
			this.uniqueColourCount = uniqueColourCount;
		}

		public override int CalculatePenaltyPoints(Cake cake)
		{
			return penaltyValue;
		}

		public override int CalculateBakeBucksReward()
		{
			return bakeBucksReward;
		}

		public override bool CakeMeetsRequirement(Cake cake)
		{
			return base.CakeMeetsRequirement(cake) && cake != null && CakeHasRequiredNumberOfColours(cake);
		}

		public override string GetDescription()
		{
			return $"{base.GetDescription()}Required colours: {UniqueColourCount}";
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as BakingSpecialOrderColourRequirement);
		}

		public bool Equals(BakingSpecialOrderColourRequirement requirement)
		{
			if (requirement is null)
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

			return uniqueColourCount == requirement.uniqueColourCount &&
						 base.Equals(requirement);
		}

		public static bool operator ==(BakingSpecialOrderColourRequirement lhs, BakingSpecialOrderColourRequirement rhs)
		{
			if (lhs is null)
			{
				if (rhs is null)
				{
					return true;
				}
				return false;
			}

			return lhs.Equals(rhs);
		}

		public static bool operator !=(BakingSpecialOrderColourRequirement lhs, BakingSpecialOrderColourRequirement rhs)
		{
			return !(lhs == rhs);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ uniqueColourCount;
		}

		private bool CakeHasRequiredNumberOfColours(Cake cake)
		{
			List<Cake> cakes = cake.StackingComponent.GetWholeStackCakes();
			var uniqueColors = new HashSet<Color>();
			// Because the sets are separate, a predefined icing and a predefined frosting with the
			// same configuration ID count as two. A customizable colour never merges with a
			// predefined covering either.
			var uniquePredefinedIcings = new HashSet<string>();
			var uniquePredefinedFrostings = new HashSet<string>();
			foreach (var cakeItem in cakes)
			{
				InsertColors(cakeItem.DecorationComponent.TopCovering, uniqueColors, uniquePredefinedIcings, uniquePredefinedFrostings);
				InsertColors(cakeItem.DecorationComponent.SideCovering, uniqueColors, uniquePredefinedIcings, uniquePredefinedFrostings);
			}

			// Example: two customizable coverings of the same colour plus one predefined icing
			// give 1 + 1 + 0 = 2. A target of 2 passes and 3 fails, since the sum must match
			// exactly.
			return uniqueColors.Count + uniquePredefinedIcings.Count + uniquePredefinedFrostings.Count == UniqueColourCount;
		}

		private void InsertColors(ICakeCoveringHolder cakeCoveringHolder, HashSet<Color> colors, HashSet<string> predefinedIcings, HashSet<string> predefinedFrostings)
		{
			// A missing holder, or a holder with no covering applied, adds nothing to any set.
			if (cakeCoveringHolder == null || cakeCoveringHolder.CakeCoveringDefinitionInstance == null)
			{
				return;
			}

			if (cakeCoveringHolder.CakeCoveringDefinitionInstance.OriginalDefinition.IsCustomizable)
			{
				colors.Add(cakeCoveringHolder.CakeCoveringDefinitionInstance.CakeCoveringColor);
				return;
			}

			if (cakeCoveringHolder.CakeCoveringDefinitionInstance.CakeCoveringType == CakeCoveringType.Icing)
			{
				predefinedIcings.Add(cakeCoveringHolder.CakeCoveringDefinitionInstance.ConfigurationID);
				return;
			}

			// Any non-customizable covering whose type is not Icing goes into the frosting set.
			predefinedFrostings.Add(cakeCoveringHolder.CakeCoveringDefinitionInstance.ConfigurationID);
		}
	}
}
