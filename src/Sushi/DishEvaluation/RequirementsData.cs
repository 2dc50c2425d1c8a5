/*
 * Tracks which RequirementType flags were checked and which of those failed, as two bit sets.
 * Every setter only ORs bits in, so flags from many sources can be merged but are never cleared,
 * and a failure stays even if a later check passes. The counts are the number of set bits in each
 * set.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using LanleTix;

namespace Sushi.DishEvaluation
{
	[Serializable]
	public class RequirementsData
	{
		[JsonProperty]
		public RequirementType CheckedRequirements { get; private set; }
		[JsonProperty]
		public RequirementType FailedRequirements { get; private set; }
		[JsonIgnore]
		public int CheckedRequirementCount => Utils.NumberOfSetBits((int)CheckedRequirements);
		[JsonIgnore]
		public int FailedRequirementCount => Utils.NumberOfSetBits((int)FailedRequirements);

		/// <summary>
		/// Builds a new empty instance on each access, so a caller that changes it shares no state
		/// with others.
		/// </summary>
		public static RequirementsData None => new RequirementsData();

		public RequirementsData() { }

		public RequirementsData(RequirementType checkedRequirements, RequirementType failedRequirements)
		{
			CheckedRequirements = checkedRequirements;
			FailedRequirements = failedRequirements;
		}

		/// <summary>
		/// HasFlag with a value that has several bits is true only when all of those bits are set.
		/// </summary>
		public bool RequirementWasChecked(RequirementType requirementType) => CheckedRequirements.HasFlag(requirementType);

		public bool RequirementCheckFailed(RequirementType requirementType) => FailedRequirements.HasFlag(requirementType);

		public void SetRequirementPassed(RequirementType requirementType)
		{
			CheckedRequirements |= requirementType;
		}

		public void SetRequirementFailed(RequirementType requirementType)
		{
			CheckedRequirements |= requirementType;
			FailedRequirements |= requirementType;
		}

		public void SetRequirement(RequirementType requirementType, bool passed)
		{
			CheckedRequirements |= requirementType;
			FailedRequirements |= passed ? 0 : requirementType;
		}

		public void SetRequirementsFailed(RequirementType checkedRequirements, RequirementType failedRequirements)
		{
			CheckedRequirements |= checkedRequirements;
			FailedRequirements |= failedRequirements;
		}
	}
}
