/*
 * Quest condition that passes while the most recent environment scene change reported the wanted
 * scene, reporting the quest finished on each passing Check.
 */
using CS.Quests;
using Shelter.EnvironmentScene;
using UnityEngine;

namespace Shelter.Tutorial
{
	public class CSQCShelterConditionChangeScene : CSQuestCondition
	{
		[SerializeField] private EnvironmentSceneType wantedScene;

		private bool completed = false;

		private void OnEnable()
		{
			// The subscription is skipped when the environment scene service does not exist.
			if (Game.CurrentShelterGameService.EnvironmentSceneService != null)
			{
				Game.CurrentShelterGameService.EnvironmentSceneService.EnvironmentChanged += HandleSceneChanged;
			}
		}

		private void OnDisable()
		{
			if (Game.CurrentShelterGameService.EnvironmentSceneService != null)
			{
				Game.CurrentShelterGameService.EnvironmentSceneService.EnvironmentChanged -= HandleSceneChanged;
			}
		}

		public override bool Check()
		{
			if(completed)
				InvokeOnAnyQuestFinished();
			return completed;
		}

		private void HandleSceneChanged(EnvironmentSceneType sceneType)
		{
			// Each change overwrites the flag, so moving on to another scene makes Check fail
			// again.
			completed = wantedScene == sceneType;
		}
	}
}
