/*
 * Holds the stored result of rating one special order. It records which requirements failed, the
 * reaction counts, the raw and penalized cake scores, the rewards, and whether a cake was
 * delivered. The constructor sets only the ID and the failed requirements, and the Set methods
 * fill in the rest afterwards. The private fields are what gets serialized, and the properties
 * expose them with private setters. OrderReactions stays null until SetOrderReactions runs.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Baking.GameplayFlow
{
	[Serializable]
	public class BakingSpecialOrderCheckoutData
	{
		[JsonProperty]
		private string orderUniqueID;

		/// <summary>
		/// Stores the list that was passed in, without copying it.
		/// </summary>
		[JsonProperty]
		private List<BakingSpecialOrderRequirement> failedRequirements;

		/// <summary>
		/// Maps each reaction type to how many reactions of that type the order produced.
		/// </summary>
		[JsonProperty]
		private Dictionary<SocialReactionType, int> orderReactions;

		/// <summary>
		/// The rounded cake score before any penalty, or 0 when no cake was given.
		/// </summary>
		[JsonProperty]
		private int orderCakeBaseScore;

		/// <summary>
		/// The base score minus penalties, clamped to be at least 0. Zero marks the order as failed
		/// when it is checked out.
		/// </summary>
		[JsonProperty]
		private int orderCakeCustomerScore;

		[JsonProperty]
		private int orderBakeBucks;

		[JsonProperty]
		private int orderPerkPoints;

		/// <summary>
		/// False when the order was rated without a cake.
		/// </summary>
		[JsonProperty]
		private bool cakeDelivered;

		[JsonIgnore]
		public string OrderUniqueID
		{
			get
			{
				return orderUniqueID;
			}
			private set
			{
				orderUniqueID = value;
			}
		}

		[JsonIgnore]
		public List<BakingSpecialOrderRequirement> FailedRequirements
		{
			get
			{
				return failedRequirements;
			}
			private set
			{
				failedRequirements = value;
			}
		}

		[JsonIgnore]
		public Dictionary<SocialReactionType, int> OrderReactions
		{
			get
			{
				return orderReactions;
			}
			private set
			{
				orderReactions = value;
			}
		}

		[JsonIgnore]
		public int OrderCakeBaseScore
		{
			get
			{
				return orderCakeBaseScore;
			}
			private set
			{
				orderCakeBaseScore = value;
			}
		}

		[JsonIgnore]
		public int OrderCakeCustomerScore
		{
			get
			{
				return orderCakeCustomerScore;
			}
			private set
			{
				orderCakeCustomerScore = value;
			}
		}

		[JsonIgnore]
		public int OrderBakeBucks
		{
			get
			{
				return orderBakeBucks;
			}
			private set
			{
				orderBakeBucks = value;
			}
		}

		[JsonIgnore]
		public int OrderPerkPoints
		{
			get
			{
				return orderPerkPoints;
			}
			private set
			{
				orderPerkPoints = value;
			}
		}

		[JsonIgnore]
		public bool CakeDelivered
		{
			get
			{
				return cakeDelivered;
			}
			private set
			{
				cakeDelivered = value;
			}
		}

		public BakingSpecialOrderCheckoutData(string orderUniqueID, List<BakingSpecialOrderRequirement> failedRequirements)
		{
			OrderUniqueID = orderUniqueID;
			FailedRequirements = failedRequirements;
		}

		/// <summary>
		/// Copies the entries into a new dictionary, so later changes to the argument are not seen
		/// here. A null argument throws in the foreach.
		/// </summary>
		public void SetOrderReactions(Dictionary<SocialReactionType, int> reactions)
		{
			OrderReactions = new Dictionary<SocialReactionType, int>();
			foreach (KeyValuePair<SocialReactionType, int> reaction in reactions)
			{
				OrderReactions.Add(reaction.Key, reaction.Value);
			}
		}

		public void SetRewards(int bakeBucks, int perkPoints)
		{
			OrderBakeBucks = bakeBucks;
			OrderPerkPoints = perkPoints;
		}

		public void SetOrderCakeBaseScore(int cakeBaseScore)
		{
			OrderCakeBaseScore = cakeBaseScore;
		}

		public void SetOrderCakeCustomerScore(int orderCakeCustomerScore)
		{
			OrderCakeCustomerScore = orderCakeCustomerScore;
		}

		public void SetCakeDelivered(bool cakeDelivered)
		{
			CakeDelivered = cakeDelivered;
		}
	}
}
