/*
 * Shows the active quest of the first faction, in FactionsService order, that has one, or an
 * empty-state element if no faction has one. UpdateActiveQuestData switches between the empty
 * element and the quest widgets, then calls Setup. Setup fills the labels and reuses requirement
 * rows by index, instantiating rows only when the quest has more requirements than already exist
 * and hiding any extras. HandleUpdate must be called from outside each frame to drive scrolling of
 * the grid.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookFactionQuest : MonoBehaviour
	{
		[SerializeField] private GUIHandbookFactionQuestRequirement requirementTemplate;
		[SerializeField] private GameObject requirementsParent;
		[SerializeField] private AutoLocalizedTextMeshProUGUI factionNameLabel;
		[SerializeField] private AutoLocalizedTextMeshProUGUI questNameLabel;
		[SerializeField] private AutoLocalizedTextMeshProUGUI descriptionLabel;
		[SerializeField] private AutoLocalizedTextMeshProUGUI rewardLabel;
		[SerializeField] private ScrollRect questsGridScrollRect;
		[SerializeField] private GameObject emptyQuestPresentationElement;
		
		[SerializeField] private float scrollSpeed = 10;

		private readonly List<GUIHandbookFactionQuestRequirement> spawnedRequirements = new();

		public ShelterFactionsService FactionsService => Game.CurrentShelterGameService.FactionsService;
		public FactionQuest Quest { get; private set; }

		public void UpdateActiveQuestData()
		{
			foreach (ShelterFaction faction in FactionsService.Factions)
			{
				if (faction.ActiveQuest == null)
				{
					// The widgets are toggled only if the empty element is not already shown. The
					// loop keeps going, so a later faction with a quest can switch the widgets
					// back.
					if (!emptyQuestPresentationElement.activeSelf)
					{
						emptyQuestPresentationElement.SetActive(true);
						questNameLabel.transform.parent.gameObject.SetActive(false);
						questsGridScrollRect.gameObject.SetActive(false);
						factionNameLabel.transform.parent.gameObject.SetActive(false);
					}
					continue;
				}
				
				if (emptyQuestPresentationElement.activeSelf)
				{
					emptyQuestPresentationElement.SetActive(false);
					questNameLabel.transform.parent.gameObject.SetActive(true);
					questsGridScrollRect.gameObject.SetActive(true);
					factionNameLabel.transform.parent.gameObject.SetActive(true);
				}
				Setup(faction.ActiveQuest);
				// Stops at the first faction with a quest, so only one quest is shown even if
				// several factions have one.
				break;
			}
		}

		public void HandleUpdate()
		{
			FakeCanvasPointer.ControlVerticalScroll(questsGridScrollRect.verticalScrollbar, scrollSpeed);
		}

		private void Setup(FactionQuest factionQuest)
		{
			Quest = factionQuest;

			factionNameLabel.text = factionQuest.Faction.GetNameLocalizationdId();
			questNameLabel.text = factionQuest.Name;
			descriptionLabel.text = factionQuest.DescriptionActive;
			// The reward names are already localized one by one through Localization.Get, while
			// the other labels receive keys. Automatic localization is therefore switched off for
			// this label.
			rewardLabel.LocalizeText = false;
			rewardLabel.text = string.Join(", ", factionQuest.RewardNames.Select(Localization.Get));

			for (int i = 0; i < factionQuest.Requirements.Count; i++)
			{
				FactionQuestRequirement requirement = factionQuest.Requirements[i];

				// Adds a row only when needed; with 3 requirements and 2 spawned rows, one row is
				// added.
				if (spawnedRequirements.Count <= i)
				{
					spawnedRequirements.Add(Instantiate(requirementTemplate, requirementsParent.transform));
				}
				spawnedRequirements[i].Setup(requirement);
				spawnedRequirements[i].gameObject.SetActive(true);
			}

			// Hides leftover rows from an earlier quest that had more requirements; with 2
			// requirements and 4 rows, rows 2 and 3 are hidden.
			for (int i = factionQuest.Requirements.Count; i < spawnedRequirements.Count; i++)
			{
				spawnedRequirements[i].gameObject.SetActive(false);
			}
		}
	}
}
