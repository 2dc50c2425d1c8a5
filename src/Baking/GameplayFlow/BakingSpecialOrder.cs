/*
 * Holds one special order's persisted data: its ID, requirements, rewards, two dates, lifecycle
 * state and a notification flag. Outside code changes the order only through the Set methods.
 * CreateOrder builds a new order in state None, and the other methods then move it from Pending to
 * Ongoing to Archived. When the order reaches Archived, its archive state records whether it was
 * Completed or Failed. The bake-bucks reward is computed once, at creation, from the requirements.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow
{
	/// <summary>
	/// Newtonsoft serializes the private fields marked JsonProperty, and the public properties are
	/// marked JsonIgnore, so each value is written only once.
	/// </summary>
	[Serializable]
	public class BakingSpecialOrder : IBakingSpecialOrder, IBakingSpecialOrderRead
	{
		[JsonProperty]
		private string orderUniqueID;

		[JsonProperty]
		private List<BakingSpecialOrderRequirement> orderRequirements;

		[JsonProperty]
		private string customerName;

		[JsonProperty]
		private int bakeBucksReward;

		[JsonProperty]
		private int perkPointsReward;

		/// <summary>
		/// Set by CreateOrder and overwritten later through SetRealizationCheckoutBeginData.
		/// </summary>
		[JsonProperty]
		private DateTime realizationCheckoutBeginDate;

		[JsonProperty]
		private DateTime realizationDate;

		/// <summary>
		/// SetOrderAvailable sets Pending, SetOrderAccepted sets Ongoing, and the completed and
		/// failed setters set Archived. archiveState changes only together with Archived.
		/// </summary>
		[JsonProperty]
		private SpecialOrderState orderState;

		[JsonProperty]
		private SpecialOrderArchiveState archiveState;

		/// <summary>
		/// Persisted so that the realization-time notification fires only once per order, even
		/// across a save and a load.
		/// </summary>
		[JsonProperty]
		private bool realizationTimeNotificationShown;

		[JsonIgnore]
		public string OrderUniqueID => orderUniqueID;

		[JsonIgnore]
		public IReadOnlyList<BakingSpecialOrderRequirement> OrderRequirements => orderRequirements;

		[JsonIgnore]
		public string CustomerName => customerName;

		[JsonIgnore]
		public int BakeBucksReward => bakeBucksReward;

		[JsonIgnore]
		public int PerkPointsReward => perkPointsReward;

		[JsonIgnore]
		public DateTime RealizationCheckoutBeginDate => realizationCheckoutBeginDate;

		[JsonIgnore]
		public DateTime RealizationDate => realizationDate;

		[JsonIgnore]
		public SpecialOrderState OrderState => orderState;

		[JsonIgnore]
		public SpecialOrderArchiveState ArchiveState => archiveState;

		[JsonIgnore]
		public bool RealizationTimeNotificationShown => realizationTimeNotificationShown;

		/// <summary>
		/// Copies the caller's requirement list, so later changes to that list do not affect the
		/// order. customerName and perkPointsReward keep their default values.
		/// </summary>
		public static BakingSpecialOrder CreateOrder(string orderUniqueID, DateTime realizationDate, DateTime realizationCheckoutBeginDate, List<BakingSpecialOrderRequirement> orderRequirements)
		{
			BakingSpecialOrder bakingSpecialOrder = new BakingSpecialOrder
			{
				orderUniqueID = orderUniqueID,
				realizationDate = realizationDate,
				realizationCheckoutBeginDate = realizationCheckoutBeginDate,
				orderRequirements = new List<BakingSpecialOrderRequirement>(orderRequirements),
				orderState = SpecialOrderState.None,
				archiveState = SpecialOrderArchiveState.None
			};
			// Must run after orderRequirements is assigned, because CalculateBakeBucksReward reads
			// that list.
			bakingSpecialOrder.bakeBucksReward = bakingSpecialOrder.CalculateBakeBucksReward();
			return bakingSpecialOrder;
		}

		public void SetRealizationCheckoutBeginData(DateTime realizationCheckoutBeginDate)
		{
			this.realizationCheckoutBeginDate = realizationCheckoutBeginDate;
		}

		public void SetOrderAvailable()
		{
			orderState = SpecialOrderState.Pending;
		}

		public void SetOrderAccepted()
		{
			orderState = SpecialOrderState.Ongoing;
		}

		/// <summary>
		/// Each call also adds 1 to a platform stat and requests an achievement unlock, so calling
		/// it twice reports the stat twice.
		/// </summary>
		public void SetOrderCompleted()
		{
			orderState = SpecialOrderState.Archived;
			archiveState = SpecialOrderArchiveState.Completed;
			BC.GamingPlatforms.GamingPlatformManager.StatsAchievements.IncrementStatForAchievements("CC_CONTRACTOR", 1);
			BC.GamingPlatforms.GamingPlatformManager.StatsAchievements.UnlockAchievement("DLC_CC_CUSTOMER_IS_ALWAYS_RIGHT");
		}

		public void SetOrderFailed()
		{
			orderState = SpecialOrderState.Archived;
			archiveState = SpecialOrderArchiveState.Failed;
		}

		public void SetRealizationNotificationShown()
		{
			realizationTimeNotificationShown = true;
		}

		/// <summary>
		/// The "is T" test also matches subclasses of T. The result is a new list, which is empty
		/// when nothing matches.
		/// </summary>
		public List<T> GetOrderRequirements<T>() where T : BakingSpecialOrderRequirement
		{
			List<T> requirements = new List<T>();
			foreach (BakingSpecialOrderRequirement orderRequirement in orderRequirements)
			{
				if (orderRequirement is T)
				{
					requirements.Add(orderRequirement as T);
				}
			}
			return requirements;
		}

		/// <summary>
		/// Orders are equal when customer name, both rewards and realization date match. The unique
		/// ID and the requirements are not compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (!(obj is BakingSpecialOrder))
			{
				return false;
			}
			BakingSpecialOrder bakingSpecialOrder = obj as BakingSpecialOrder;
			if (customerName == bakingSpecialOrder.customerName && bakeBucksReward == bakingSpecialOrder.bakeBucksReward && perkPointsReward == bakingSpecialOrder.perkPointsReward)
			{
				return realizationDate == bakingSpecialOrder.realizationDate;
			}
			return false;
		}

		/// <summary>
		/// Uses only realizationDate, which Equals also requires to match, so equal orders always
		/// get equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			return realizationDate.GetHashCode();
		}

		public string GetDescription()
		{
			string text = $"Realization date: {RealizationDate}\n";
			foreach (BakingSpecialOrderRequirement orderRequirement in OrderRequirements)
			{
				text = text + orderRequirement.GetDescription() + "\n\n";
			}
			return text;
		}

		/// <summary>
		/// The base is the reward of the first stack-size requirement, or 200 if there is none. The
		/// loop then adds every requirement's reward, that one included. For example, a stack
		/// requirement worth 50 plus another worth 30 gives 50 + 50 + 30 = 130, while a single
		/// non-stack requirement worth 30 gives 200 + 30 = 230.
		/// </summary>
		private int CalculateBakeBucksReward()
		{
			int reward = 0;
			BakingSpecialOrderRequirement bakingSpecialOrderRequirement = orderRequirements.Find((BakingSpecialOrderRequirement element) => element is BakingSpecialOrderStackSizeRequirement);
			reward = ((!(bakingSpecialOrderRequirement == null)) ? bakingSpecialOrderRequirement.CalculateBakeBucksReward() : 200);
			foreach (BakingSpecialOrderRequirement orderRequirement in orderRequirements)
			{
				reward += orderRequirement.CalculateBakeBucksReward();
			}
			return reward;
		}
	}
}
