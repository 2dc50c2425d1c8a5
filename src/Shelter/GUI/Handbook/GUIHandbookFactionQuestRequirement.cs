/*
 * Shows one quest requirement as a checkmark and a formatted description. The row refreshes when
 * the requirement's state changes, or when the language changes while the row is enabled. The
 * description uses one of two serialized format strings, picked by completion, with the localized
 * description passed as argument {0}. A progress suffix is added when the requirement asks for it.
 */
using TMPro;
using UnityEngine;
using LanleTix;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookFactionQuestRequirement : MonoBehaviour
	{
		[SerializeField] private GameObject notCompletedCheckmark;
		[SerializeField] private GameObject completedCheckmark;
		[SerializeField] private TextMeshProUGUI descriptionLabel;
		[SerializeField] private string notCompletedDescriptionLabelFormat;
		[SerializeField] private string completedDescriptionLabelFormat;

		public FactionQuestRequirement QuestRequirement { get; private set; }

		public void Setup(FactionQuestRequirement factionQuestRequirement)
		{
			QuestRequirement = factionQuestRequirement;
			// Every state change of the assigned requirement triggers a full refresh of this row.
			QuestRequirement.StateChanged += QuestRequirementHandleOnStateChanged;
			RefreshPresentation();
		}

		private void QuestRequirementHandleOnStateChanged(FactionQuestRequirement questRequirement)
		{
			RefreshPresentation();
		}

		public void RefreshPresentation()
		{
			notCompletedCheckmark.SetActiveWithNullCheck(!QuestRequirement.IsCompleted);
			completedCheckmark.SetActiveWithNullCheck(QuestRequirement.IsCompleted);

			string descriptionFormat = QuestRequirement.IsCompleted ? completedDescriptionLabelFormat : notCompletedDescriptionLabelFormat;
			if (QuestRequirement.DisplayProgress)
			{
				// For example, a format of "{0}" with description "Cook meals" and progress 2 of 5
				// gives "Cook meals [2/5]".
				descriptionLabel.text = $"{string.Format(descriptionFormat, QuestRequirement.LocalizedDescription)} [{QuestRequirement.Progress}/{QuestRequirement.RequiredProgress}]";
			}
			else
			{
				descriptionLabel.text = string.Format(descriptionFormat, QuestRequirement.LocalizedDescription);
			}
		}
		
		/// <summary>
		/// Listens for language changes only while enabled, so hidden rows are not refreshed by a
		/// language switch.
		/// </summary>
		protected virtual void OnEnable()
		{
			Localization.OnLanguageChange += HandleOnLanguageChanged;
		}

		protected virtual void OnDisable()
		{
			Localization.OnLanguageChange -= HandleOnLanguageChanged;
		}
		
		private void HandleOnLanguageChanged(string language)
		{
			RefreshPresentation();
		}
	}

}
