/*
 * On completion, begins the configured quest phase if one is assigned; otherwise completion only
 * records the tutorial data.
 */
namespace Shelter.Tutorial
{
	using CS.Quests;
	
	using UnityEngine;

	public class ShelterPhaseTutorialTracker : BaseShelterTutorialTracker
	{
		[SerializeField]
		private QuestPhase phaseToBegin;

		protected override void HandleComplete()
		{
			if (this.phaseToBegin != null)
			{
				this.phaseToBegin.Begin();
			}
		}
	}
}
