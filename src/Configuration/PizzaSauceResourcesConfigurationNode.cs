/*
 * Holds the list of sauce resource data entries. In the editor it keeps each entry's three
 * stage-transition ratios ordered around the middle (two-to-three) ratio whenever the asset is
 * validated.
 */
using Pizza;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
	[CreateAssetMenu(
	fileName = "PizzaSauceResourcesConfigurationNode",
	menuName = "Configuration/Pizza/Pizza Sauce Resources Configuration Node")]

	public class PizzaSauceResourcesConfigurationNode : ScriptableObjectConfigurationNode
	{
		public IReadOnlyList<PizzaSauceResourcesData> PizzaSauceResourcesDataCollection => pizzaSauceResourcesDataCollection;


		[SerializeField]
		private List<PizzaSauceResourcesData> pizzaSauceResourcesDataCollection = new List<PizzaSauceResourcesData>();

		/// <summary>
		/// Runs in the editor after Inspector edits or on load and writes corrections back to the
		/// list entries.
		/// </summary>
		private void OnValidate()
		{
			foreach (var sourceData in PizzaSauceResourcesDataCollection)
			{
				// The middle ratio is the anchor: if the first ratio exceeds it, the first is
				// lowered to match. Only the first matching correction is applied in one pass. For
				// example, with ratios 0.6, 0.4 and 0.3, the first pass sets the first ratio to
				// 0.4, and the third ratio is raised to 0.4 only on the next validation.
				if (sourceData.StageOneTwoTransitionRatio > sourceData.StageTwoThreeTransitionRatio)
				{
					sourceData.StageOneTwoTransitionRatio = sourceData.StageTwoThreeTransitionRatio;
				}
				else if (sourceData.StageThreeFourTransitionRatio < sourceData.StageTwoThreeTransitionRatio)
				{
					// Reached only when the first ratio is not above the middle one; a third ratio
					// below the middle is raised to equal it.
					sourceData.StageThreeFourTransitionRatio = sourceData.StageTwoThreeTransitionRatio;
				}
				else
				{
					if (sourceData.StageTwoThreeTransitionRatio < sourceData.StageOneTwoTransitionRatio)
					{
						sourceData.StageTwoThreeTransitionRatio = sourceData.StageOneTwoTransitionRatio;
					}

					if (sourceData.StageTwoThreeTransitionRatio > sourceData.StageThreeFourTransitionRatio)
					{
						sourceData.StageTwoThreeTransitionRatio = sourceData.StageThreeFourTransitionRatio;
					}
				}
			}
		}
	}
}
