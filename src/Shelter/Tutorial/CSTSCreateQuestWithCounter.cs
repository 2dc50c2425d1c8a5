/*
 * Shows a quest entry with a numeric goal and keeps its displayed value in step with a counter
 * found among this object's children. Apply starts the step, reports the counter quest with
 * TargetValue as the goal and subscribes to the counter's ValueChanged. Each new value is
 * forwarded to the stored QuestItem until OnDisable unsubscribes.
 */
using CS.CookingSchool;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
	public class CSTSCreateQuestWithCounter : MonoBehaviour, ICookSchoolTaskSetupElement
	{
		#region Fields
	        
#pragma warning disable CS0649
		[SerializeField]
		private string textLocalizationKey;
		[SerializeField]
		private int TargetValue;
		[SerializeField]
		private QuestStep targetStep;
#pragma warning restore CS0649

		private ICookSchoolCounterElement counter;
		private QuestItem createdQI;
	        
		#endregion
	        
		public void Apply()
		{
			if (targetStep == null)
				targetStep = GetComponentInParent<QuestStep>();
	        
			counter = GetComponentInChildren<ICookSchoolCounterElement>();

			// Without a child counter or a quests panel, nothing is reported or subscribed.
			if (counter == null || QuestsPanel.Me == null)
				return;
	        
			counter.ValueChanged += HandleValueChanged;
			QuestsPanel.Me.StartNewQuestStep(string.Empty, targetStep);
			createdQI = QuestsPanel.Me.ReportQuestWithCounter(targetStep, true, textLocalizationKey, TargetValue);
		}

		private void HandleValueChanged(int newValue)
		{
			if (createdQI != null)
			{
				createdQI.SetQuestValue(newValue);
			}
		}

		private void OnDisable()
		{
			if (counter != null)
				counter.ValueChanged -= HandleValueChanged;
		}
	}
}
