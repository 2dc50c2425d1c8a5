/*
 * Enables or disables chosen Behaviour components according to the shelter tutorial's state. While
 * this component is enabled and a shelter game service exists, it listens to the tutorial's
 * started, ended and loaded events. A start applies each entry's ActiveWithTutorial flag, and an
 * end applies ActivateAfterTutorial. A load picks one of these two according to whether the
 * tutorial is active at that moment.
 */
using System;
using Shelter.Tutorial;
using UnityEngine;

namespace Shelter.Tutorial
{
	public class ShelterTutorialObjectStateManipulator : MonoBehaviour
	{
		#region Fields

		#pragma warning disable CS0649
		[SerializeField]
		private TutorialObjectStateData[] componentsToChange;
		#pragma warning restore CS0649

		#endregion

		#region Unity life cycle

		private void OnEnable()
		{
			// Subscribes only when a game service exists at enable time; if the service appears
			// later, no events reach this component until it is enabled again.
			if (Game.CurrentShelterGameService != null)
			{
				Game.CurrentShelterGameService.Tutorial.TutorialEnded += ChangeObjectStateOnTutorialEnd;
				Game.CurrentShelterGameService.Tutorial.TutorialStarted += ChangeObjectStateOnTutorialStart;
				Game.CurrentShelterGameService.Tutorial.TutorialLoaded += ChangeObjectStateOnTutorialLoad;
			}
		}

		private void OnDisable()
		{
			if (Game.CurrentShelterGameService != null)
			{
				Game.CurrentShelterGameService.Tutorial.TutorialEnded -= ChangeObjectStateOnTutorialEnd;
				Game.CurrentShelterGameService.Tutorial.TutorialStarted -= ChangeObjectStateOnTutorialStart;
				Game.CurrentShelterGameService.Tutorial.TutorialLoaded -= ChangeObjectStateOnTutorialLoad;
			}
		}

		#endregion

		#region Object state change

		private void ChangeObjectStateOnTutorialEnd()
		{
			foreach (TutorialObjectStateData dataToChange in componentsToChange)
				ChangeObjectState(dataToChange.AttachedBehaviourComponent, dataToChange.ActivateAfterTutorial);
		}

		private void ChangeObjectStateOnTutorialStart()
		{
			foreach (TutorialObjectStateData dataToChange in componentsToChange)
				ChangeObjectState(dataToChange.AttachedBehaviourComponent, dataToChange.ActiveWithTutorial);
		}

		private void ChangeObjectStateOnTutorialLoad()
		{
			if (Game.CurrentShelterGameService.Tutorial.IsActive)
			{
				ChangeObjectStateOnTutorialStart();
				return;
			}

			ChangeObjectStateOnTutorialEnd();
		}

		private void ChangeObjectState(Behaviour behaviour, bool state)
		{
			behaviour.enabled = state;
		}

		#endregion
	}
}
