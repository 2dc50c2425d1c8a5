/*
 * Turns a quest step into a visible quest entry with localized text, and finishes that entry when
 * the step completes. Apply starts the step on the quests panel, subscribes Complete to the step's
 * onComplete and stores the returned QuestItem. Complete later unsubscribes and calls FinishQuest
 * on that stored item.
 */
using CS.CookingSchool;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
	public class CSTSCreateCustomQuest : MonoBehaviour, ICookSchoolTaskSetupElement
	{
		#region Fields
	        
#pragma warning disable CS0649
		[SerializeField]
		private string textLocalizationKey;
		[SerializeField]
		private string[] textParametersLocalizationKeys;
		[SerializeField]
		private QuestStep targetStep;
#pragma warning restore CS0649

		private QuestItem createdQI;
	        
		#endregion

		public void Apply()
		{
			if (targetStep == null)
				targetStep = GetComponentInParent<QuestStep>();

			if (CS.Quests.QuestsPanel.Me != null)
			{
				CS.Quests.QuestsPanel.Me.StartNewQuestStep(string.Empty, targetStep);
				targetStep.onComplete += Complete;
				createdQI = CS.Quests.QuestsPanel.Me.ReportStandardQuest(targetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys);
			}
		}

		private void Complete()
		{
			if (targetStep != null)
				targetStep.onComplete -= Complete;

			if (createdQI != null)
				createdQI.FinishQuest();
		}
	}
}
