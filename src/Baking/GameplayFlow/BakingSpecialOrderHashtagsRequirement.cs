/*
 * Checks a cake against a list of required hashtags in one of two ways, chosen at check time. A
 * single hashtag whose configured category is the complexity category is treated as a minimum rank
 * in the ascending complexity list. Any other list requires every hashtag to appear among the
 * cake's hashtags. Penalty and reward are fixed, and equality compares the hashtag lists in order
 * before deferring to the base check.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Baking.GameplayFlow
{
	[System.Serializable]
	public class BakingSpecialOrderHashtagsRequirement : BakingSpecialOrderRequirement
	{
		[JsonProperty]
		private int penaltyValue;
		
		[JsonProperty]
		private int bakeBucksReward;
		
		[JsonProperty]
		private List<string> hashtags = new List<string>();
		
		[JsonIgnore]
		public IReadOnlyList<string> Hashtags
		{
			get { return hashtags; }
		}

		public BakingSpecialOrderHashtagsRequirement()
		{
		}

		public BakingSpecialOrderHashtagsRequirement(int penaltyValue, int bakeBucksReward, IReadOnlyList<string> hashtags)
		{
			this.penaltyValue = penaltyValue;
			this.bakeBucksReward = bakeBucksReward;
			// Copies the caller's list so later changes to it do not alter this requirement.
			this.hashtags = new List<string>(hashtags);
		}
		
		public override int CalculateBakeBucksReward()
		{
			return bakeBucksReward;
		}

		public override int CalculatePenaltyPoints(Cake cake)
		{
			return penaltyValue;
		}

		public override bool CakeMeetsRequirement(Cake cake)
		{
			return cake != null && CakeHasRequiredHashtags(cake);
		}
		
		public override string GetDescription()
		{
			string baseDescription = base.GetDescription() ?? "";
			// Hashtags are appended with no separator, so tags "a" and "b" give "Type:
			// BakingSpecialOrderHashtagsRequirement.\nab".
			hashtags.ForEach( element => baseDescription += element);
			return baseDescription;
		}
		
		public override bool Equals(object obj)
		{
			return Equals(obj as BakingSpecialOrderHashtagsRequirement);
		}
		
		public bool Equals(BakingSpecialOrderHashtagsRequirement requirement)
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
			
			if (hashtags == null && requirement.hashtags == null)
            {
	            return true;
            }
            else if (hashtags != null && requirement.hashtags == null || hashtags == null && requirement.hashtags != null)
            {
	            return false;
            }
            
			// Order matters: lists ["a","b"] and ["b","a"] are not equal.
			if (!hashtags.SequenceEqual(requirement.hashtags))
			{
				return false;
			}
			
			return base.Equals(requirement);
		}
		
		public static bool operator == (BakingSpecialOrderHashtagsRequirement lhs, BakingSpecialOrderHashtagsRequirement rhs)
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
		
		public static bool operator !=(BakingSpecialOrderHashtagsRequirement lhs, BakingSpecialOrderHashtagsRequirement rhs)
		{
			return !(lhs == rhs);
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode() ^ (hashtags != null ? hashtags.GetHashCode() : 0);
		}
		
		private bool CakeHasRequiredHashtags(Cake cake)
		{
			if (IsCakeComplexityRequirement())
			{
				return CakeHasRequiredComplexityHashtag(cake);
			}
			else
			{
				return CakeHasRequiredNormalHashtags(cake);
			}
		}
		
		private bool IsCakeComplexityRequirement()
		{
			// A list with two or more hashtags, or none, takes the all-present path even if it
			// contains a complexity tag.
			if (hashtags.Count != 1)
			{
				return false;
			}
			
			return Game.Configurations.Baking.HashtagsConfiguration.GetHashtagCategory(Hashtags.First()) == Game.Configurations.Baking.HashtagsConfiguration.ComplexityHashtagCategoryName;
		}
		
		private bool CakeHasRequiredComplexityHashtag(Cake cake)
		{
			List<string> cakeComplexityHashtags = Game.Configurations.Baking.HashtagsConfiguration.GetComplexityHashtagsAscending();

			int orderedComplexityThreshold = cakeComplexityHashtags.IndexOf(Hashtags.First());
			// With ascending list A, B, C and required B, the threshold is 1, so a cake at C
			// (index 2) passes and one at A (index 0) fails. A cake complexity absent from the
			// list gives -1 and fails whenever the required tag is in the list.
			return cakeComplexityHashtags.IndexOf(cake.GetCakeComplexity()) >= orderedComplexityThreshold; 
		}

		private bool CakeHasRequiredNormalHashtags(Cake cake)
		{
			// Candidate tags are the keys of the cake's hashtag map joined with its binary
			// hashtags, so a tag from either source counts, and an empty required list returns
			// true. This local shadows the field.
			IEnumerable<string> hashtags = cake.GetAllHashtags().Keys.Union(cake.GetBinaryHashtags());

			foreach (var requiredHashtag in Hashtags)
			{
				if (!hashtags.Contains(requiredHashtag))
				{
					return false;
				}
			}

			return true;
		}
	}
}
