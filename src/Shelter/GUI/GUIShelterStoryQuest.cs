/*
 * Shows a faction story quest, or hides itself when the quest is null. Requirement rows are
 * reused: the list is seeded once from rows already under the parent, and extra rows are
 * instantiated from the template as needed. Surplus rows are hidden by passing them a null
 * requirement.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shelter.GUI
{
	public class GUIShelterStoryQuest : MonoBehaviour
	{
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI questName;
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI description;
		[SerializeField]
		private RectTransform requirementsParent;
		[SerializeField]
		private GUIQuestRequirement requirementTemplate;
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI rewardName;
		private List<GUIQuestRequirement> spawnedRequirements;

		public void SetData(FactionQuest quest)
		{
			gameObject.SetActive(quest != null);
			if (quest != null)
			{
				questName.text = quest.Name;
				description.text = ((quest.State == FactionQuestState.Completed) ? quest.DescriptionCompleted : quest.DescriptionActive);
				if (spawnedRequirements == null)
				{
					spawnedRequirements = new List<GUIQuestRequirement>(requirementsParent.gameObject.GetComponentsInChildren<GUIQuestRequirement>());
				}

				for (int i = 0; i < quest.Requirements.Count; i++)
				{
					// For example, three requirements with two existing rows spawn one more row,
					// and one requirement with two rows hides the second row.
					if (spawnedRequirements.Count <= i)
					{
						spawnedRequirements.Add(UnityEngine.Object.Instantiate(requirementTemplate, requirementsParent));
					}

					spawnedRequirements[i].SetData(quest.State, quest.Requirements[i]);
				}

				for (int j = quest.Requirements.Count; j < spawnedRequirements.Count; j++)
				{
					spawnedRequirements[j].SetData(FactionQuestState.Inactive, null);
				}

				// Reward names are localized here one by one and joined with commas, so automatic
				// localization is turned off first.
				rewardName.LocalizeText = false;
				rewardName.text = string.Join(", ", quest.RewardNames.Select(Localization.Get));
			}
		}
	}
}
