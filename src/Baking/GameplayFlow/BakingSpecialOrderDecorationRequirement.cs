/*
 * Defines a special-order requirement that passes when some cake in the checked cake's stack
 * carries figurine decorations matching either one configured decoration's item group or a hashtag
 * with a minimum count. The constructor used picks the mode: a decoration ID turns on the specific
 * flag with a count of 1, while a hashtag leaves the ID at -1. Penalty and reward are fixed values
 * returned for any cake. The private fields are serialized through their JsonProperty attributes,
 * and the read-only properties are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Baking.GameplayFlow
{
	[System.Serializable]
	public class BakingSpecialOrderDecorationRequirement : BakingSpecialOrderRequirement
	{
		[JsonProperty]
		private int penaltyValue;

		[JsonProperty]
		private int bakeBucksReward;

		[JsonIgnore]
		public bool RequireSpecifiedDecoration
		{
			get { return requireSpecifiedDecoration; }
		}

		[JsonIgnore]
		public int RequiredSpecifiedDecorationID
		{
			get { return requiredSpecifiedDecorationID; }
		}

		[JsonIgnore]
		public int RequiredDecorationCount
		{
			get { return requiredDecorationCount; }
		}

		[JsonIgnore]
		public string RequiredDecorationHashtag
		{
			get { return requiredDecorationHashtag; }
		}
		
		[JsonProperty]
		private bool requireSpecifiedDecoration;
		
		[JsonProperty]
		private int requiredSpecifiedDecorationID;
		
		[JsonProperty]
		private int requiredDecorationCount;
		
		[JsonProperty]
		private string requiredDecorationHashtag;
		
		public BakingSpecialOrderDecorationRequirement()
		{
		}

		/// <summary>
		/// Specific-decoration mode; the count is fixed at 1 and the hashtag left empty, since only
		/// the ID's item group is checked.
		/// </summary>
		public BakingSpecialOrderDecorationRequirement(int penaltyValue, int bakeBucksReward, int requiredSpecifiedDecorationID)
		{
			this.penaltyValue = penaltyValue;
			this.bakeBucksReward = bakeBucksReward;
			
			requireSpecifiedDecoration = true;
			
			this.requiredSpecifiedDecorationID = requiredSpecifiedDecorationID;
			requiredDecorationCount = 1;
			requiredDecorationHashtag = string.Empty;
		}
		
		/// <summary>
		/// Hashtag mode; bakeBucksReward is not assigned here, so CalculateBakeBucksReward returns
		/// 0 for requirements built this way.
		/// </summary>
		public BakingSpecialOrderDecorationRequirement(int penaltyValue, string requiredHashtag, int requiredDecorationCount)
		{
			this.penaltyValue = penaltyValue;

			requireSpecifiedDecoration = false;
			
			requiredSpecifiedDecorationID = -1;
			this.requiredDecorationCount = requiredDecorationCount;
			requiredDecorationHashtag = requiredHashtag;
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
			// The base check returns true, so the result comes down to the decoration search over
			// the stack.
			return base.CakeMeetsRequirement(cake) && CakeStackHasRequiredDecorations(cake);
		}
		
		public override int GetHashCode()
		{
			// The hashtag string is not part of the hash; instances with the same settings still
			// hash equally, since the base hash depends only on the type.
			return base.GetHashCode() ^ requiredDecorationCount ^ requiredSpecifiedDecorationID;
		}
		
		private bool CakeStackHasRequiredDecorations(Cake cake)
		{
			if (cake == null)
			{
				return false;
			}
			
			// The whole stack is searched, so a match on any stacked cake satisfies the order, but
			// a single cake must reach the count on its own because counts are not summed across
			// cakes.
			List<Cake> cakesInStack = cake.StackingComponent.GetWholeStackCakes();

			foreach (var cakeInStack in cakesInStack)
			{
				if (CakeHasRequiredDecorations(cakeInStack))
				{
					return true;
				}
			}

			return false;
		}
		
		private bool CakeHasRequiredDecorations(Cake cake)
		{
			if (cake == null)
			{
				return false;
			}
			
			List<IFigurineDecorationItem> decorations = cake.DecorationComponent.Decorations.FindDecorationItems<IFigurineDecorationItem>();
			
			if (RequireSpecifiedDecoration)
			{
				return DecorationsContainsSpecifiedDecoration(decorations);
			}
			else
			{
				return DecorationsContainsSpecifiedHashtag(decorations);
			}
		}

		private bool DecorationsContainsSpecifiedDecoration(List<IFigurineDecorationItem> figurines)
		{
			DecorationItemData requiredDecoration = Game.Configurations.Baking.DecorationItems.FindDecorationItemData(RequiredSpecifiedDecorationID);
			if (requiredDecoration == null)
			{
				// A decoration ID missing from configuration counts as met rather than blocking
				// the order.
				return true;
			}
			
			foreach (var figurine in figurines)
			{
				DecorationItemData figurineData = Game.Configurations.Baking.DecorationItems.FindDecorationItemData(figurine.ID);
				// Matching is by ItemGroupID, so any figurine in the same group as the required
				// item passes, not only the exact ID.
				if (figurineData != null && figurineData.ItemGroupID == requiredDecoration.ItemGroupID)
				{
					return true;
				}
			}

			return false;
		}

		private bool DecorationsContainsSpecifiedHashtag(List<IFigurineDecorationItem> figurines)
		{
			int matchingCount = 0;
			foreach (var figurine in figurines)
			{
				DecorationItemData figurineData = Game.Configurations.Baking.DecorationItems.FindDecorationItemData(figurine.ID);
				// Short-circuiting means the counter only advances on a match: with a count of 2
				// and figurines tagged yes, no, yes, the third figurine brings it to 2 and returns
				// true. An empty list returns false even for a count of 0 or less.
				if (figurineData.ContainsHashtag(requiredDecorationHashtag) && ++matchingCount >= requiredDecorationCount)
				{
					return true;
				}
			}
			
			return false;
		}
	}
}
