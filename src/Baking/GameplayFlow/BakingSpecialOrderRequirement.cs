using Newtonsoft.Json;

namespace Baking.GameplayFlow
{
	/// <summary>
	/// The base requirement always passes and carries no penalty or reward; subclasses narrow it.
	/// </summary>
	[System.Serializable]
	public class BakingSpecialOrderRequirement
	{
		public BakingSpecialOrderRequirement()
		{
		}

		public virtual int CalculatePenaltyPoints(Cake cake)
		{
			return 0;
		}

		public virtual int CalculateBakeBucksReward()
		{
			return 0;
		}

		public virtual bool CakeMeetsRequirement(Cake cake)
		{
			return true;
		}

		public virtual string GetDescription()
		{
			return $"Type: {GetType().Name}.\n";
		}
		
		public override bool Equals(object obj)
		{
			return Equals(obj as BakingSpecialOrderRequirement);
		}
		
		public bool Equals(BakingSpecialOrderRequirement requirement)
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

			// A base-typed comparison of two hashtag requirements compares their lists by
			// reference.
			if (requirement is BakingSpecialOrderHashtagsRequirement hashtagRequirement)
			{
				if (this is BakingSpecialOrderHashtagsRequirement hashtagThisRequirement)
				{
					return hashtagRequirement.Hashtags.Equals(hashtagThisRequirement.Hashtags);
				}
			}
			
			return true;
		}
		
		public static bool operator == (BakingSpecialOrderRequirement lhs, BakingSpecialOrderRequirement rhs)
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
		
		public static bool operator != (BakingSpecialOrderRequirement lhs, BakingSpecialOrderRequirement rhs)
		{
			return !(lhs == rhs);
		}
		
		public override int GetHashCode()
		{
			// Uses the runtime type's hash, so equal instances share the same base hash that
			// derived hashes build on.
			return GetType().GetHashCode();
		}
	}
}
