/*
 * Read-only view of a special order: customer, unique ID, requirements, realization dates, order
 * and archive state, and bake-buck and perk-point rewards.
 */
namespace Baking.GameplayFlow
{
	using System;
	using System.Collections.Generic;

	public interface IBakingSpecialOrderRead
	{
		string CustomerName { get; }
		string OrderUniqueID { get; }
		bool RealizationTimeNotificationShown { get; }
		IReadOnlyList<BakingSpecialOrderRequirement> OrderRequirements { get; }

		DateTime RealizationCheckoutBeginDate { get; }
		DateTime RealizationDate { get; }
		SpecialOrderState OrderState { get; }
		SpecialOrderArchiveState ArchiveState { get; }
		int BakeBucksReward { get; }
		int PerkPointsReward { get; }

		string GetDescription();
		/// <summary>
		/// Returns only the requirements of subtype T, where T derives from
		/// BakingSpecialOrderRequirement.
		/// </summary>
		List<T> GetOrderRequirements<T>() where T : BakingSpecialOrderRequirement;
	}
}
