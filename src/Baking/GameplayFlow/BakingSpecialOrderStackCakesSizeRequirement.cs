/*
 * Special-order requirement on stack shape. When sameSizeOfStackCakes is set, it passes only if
 * each cake in the stack has the same base width and depth as the cake stacked on it. When the
 * flag is unset, any stack passes the size check. Penalty and reward are fixed configured values
 * that do not depend on the cake. Private fields are serialized by Newtonsoft.Json through
 * JsonProperty, and equality and hashing combine the flag with the base requirement's.
 */
using Newtonsoft.Json;
using System;

namespace Baking.GameplayFlow
{
	[Serializable]
	public class BakingSpecialOrderStackCakesSizeRequirement : BakingSpecialOrderRequirement
	{
		[JsonProperty]
		private int penaltyValue;
		[JsonProperty]
		private int bakeBucksReward;
		[JsonProperty]
		private bool sameSizeOfStackCakes;

		[JsonIgnore]
		public bool SameSizeOfStackCakes { get => sameSizeOfStackCakes; }

		public BakingSpecialOrderStackCakesSizeRequirement() { }
		public BakingSpecialOrderStackCakesSizeRequirement(int penaltyValue, int bakeBucksReward, bool sameSizeOfStackCakes)
			: base()
		{
			this.penaltyValue = penaltyValue;
			this.bakeBucksReward = bakeBucksReward;
			this.sameSizeOfStackCakes = sameSizeOfStackCakes;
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
			// The base check runs before the null guard here, so a null cake reaches
			// base.CakeMeetsRequirement first.
			return base.CakeMeetsRequirement(cake) && cake != null && CakeHasRequiredStackCakesSize(cake);
		}

		public override string GetDescription()
		{
			return $"{base.GetDescription()}\nStack cakes size must be same: {sameSizeOfStackCakes}";
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as BakingSpecialOrderStackCakesSizeRequirement);
		}

		public bool Equals(BakingSpecialOrderStackCakesSizeRequirement requirement)
		{
			if (requirement is null)
			{
				return false;
			}

			if (ReferenceEquals(this, requirement))
			{
				return true;
			}

			// An exact type match stops a subclass instance from comparing equal to an instance of
			// this type.
			if (GetType() != requirement.GetType())
			{
				return false;
			}

			return sameSizeOfStackCakes == requirement.sameSizeOfStackCakes &&
						 base.Equals(requirement);
		}

		public static bool operator ==(BakingSpecialOrderStackCakesSizeRequirement lhs, BakingSpecialOrderStackCakesSizeRequirement rhs)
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

		public static bool operator !=(BakingSpecialOrderStackCakesSizeRequirement lhs, BakingSpecialOrderStackCakesSizeRequirement rhs)
		{
			return !(lhs == rhs);
		}

		public override int GetHashCode()
		{
			// XOR with 0 or 1 only flips the lowest bit of the base hash; both parts also take
			// part in Equals, so equal objects still hash alike.
			return base.GetHashCode() ^ (sameSizeOfStackCakes ? 1 : 0);
		}

		private bool CakeHasRequiredStackCakesSize(Cake cake)
		{
			if (!SameSizeOfStackCakes)
			{
				return true;
			}

			var cakesInStack = cake.StackingComponent.GetWholeStackCakes();
			// Every cake is compared once with the cake directly on top of it, and cakes with
			// nothing stacked on them are skipped. Example: base widths 20, 20 and 18 from the
			// bottom up fail at the second pair.
			foreach (var bottomCake in cakesInStack)
			{
				var topCake = bottomCake.StackingComponent.StackedCake;
				if (topCake != null && !AreCakesOfSameSize(bottomCake, topCake))
				{
					return false;
				}
			}

			return true;
		}

		private bool AreCakesOfSameSize(Cake bottomCake, Cake topCake)
		{
			return bottomCake.BaseAreaCentimetersWidth == topCake.BaseAreaCentimetersWidth && 
				bottomCake.BaseAreaCentimetersDepth == topCake.BaseAreaCentimetersDepth;
		}
	}
}
