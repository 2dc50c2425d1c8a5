/*
 * Requirement that a cake's whole stack holds exactly RequiredStackSize cakes. The penalty is
 * fixed, while the reward scales with that count. It is serialized by Newtonsoft.Json through
 * private JsonProperty fields, and equality and hashing add the required size to the base
 * requirement's.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

namespace Baking.GameplayFlow
{
	[Serializable]
	public class BakingSpecialOrderStackSizeRequirement : BakingSpecialOrderRequirement
	{
		[JsonProperty]
		private int penaltyValue;
		[JsonProperty]
		private int bakeBucksReward;
		[JsonProperty]
		private int requiredStackSize;

		[JsonIgnore]
		public int RequiredStackSize { get => requiredStackSize; }

		public BakingSpecialOrderStackSizeRequirement() { }
		public BakingSpecialOrderStackSizeRequirement(int penaltyValue, int bakeBucksReward, int requiredStackSize)
			: base()
		{
			this.penaltyValue = penaltyValue;
			this.bakeBucksReward = bakeBucksReward;
			this.requiredStackSize = requiredStackSize;
		}

		public override int CalculatePenaltyPoints(Cake cake)
		{
			return penaltyValue;
		}

		public override int CalculateBakeBucksReward()
		{
			// Reward per cake in the stack: a bakeBucksReward of 5 with RequiredStackSize 3 pays
			// 15.
			return bakeBucksReward * RequiredStackSize;
		}

		public override bool CakeMeetsRequirement(Cake cake)
		{
			return base.CakeMeetsRequirement(cake) && cake != null && CakeStackIsCorrectSize(cake);
		}

		public override string GetDescription()
		{
			// No separator is inserted after the base description here, unlike the
			// stack-cakes-size requirement, which adds a newline.
			return $"{base.GetDescription()}Stack size must be: {RequiredStackSize}";
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as BakingSpecialOrderStackSizeRequirement);
		}

		public bool Equals(BakingSpecialOrderStackSizeRequirement requirement)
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

			return requiredStackSize == requirement.requiredStackSize && 
						 base.Equals(requirement);
		}

		public static bool operator ==(BakingSpecialOrderStackSizeRequirement lhs, BakingSpecialOrderStackSizeRequirement rhs)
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

		public static bool operator !=(BakingSpecialOrderStackSizeRequirement lhs, BakingSpecialOrderStackSizeRequirement rhs)
		{
			return !(lhs == rhs);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ requiredStackSize;
		}

		private bool CakeStackIsCorrectSize(Cake cake)
		{
			// An exact match is needed: a stack of 4 fails a requirement of 3, and so does a stack
			// of 2.
			return cake.StackingComponent.GetWholeStackCakes().Count == RequiredStackSize;
		}
	}
}
