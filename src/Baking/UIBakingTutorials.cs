/*
 * Acts as a single front for the tutorial UI. It forwards each call to one of three serialized
 * views: the initial view, the normal in-game view or the scene-flow view. It holds no state
 * beyond those references, so ordering and state rules come from the views themselves.
 */
using System;
using CS.GUI;
using UnityEngine;

namespace Baking
{
	public class UIBakingTutorials : MonoBehaviour
	{
		/// <summary>
		/// Reports only the normal view's state; the scene-flow view is not counted.
		/// </summary>
		public bool IsShowingInGameTutorial { get { return tutorialView.IsShowingTutorial; } }
		public UIBakingTutorialNormalView TutorialView { get { return tutorialView; } }
		[SerializeField] private UIBakingTutorialInitialView tutorialInitialView = null;
		[SerializeField] private UIBakingTutorialNormalView tutorialView = null;
		[SerializeField] private UIBakingTutorialSceneFlowView tutorialSceneFlowView = null;

		public void ShowInitialTutorials(Action finishedCallback)
		{
			tutorialInitialView.Show(finishedCallback);
		}

		/// <summary>
		/// The three callbacks are passed through unchanged to the normal view.
		/// </summary>
		public void ShowBakingTutorialAvailableUI(string tutorialID, Action interruptedCallback, Action shownCallback, Action ignoredCallback)
		{
			tutorialView.ShowTutorialAvailable(tutorialID, interruptedCallback, shownCallback, ignoredCallback);
		}

		public void ShowBakingTutorialImmediateUI(string tutorialID)
		{
			tutorialView.ShowTutorialImmediate(tutorialID);
		}

		/// <summary>
		/// The scene-flow calls below go to the same view instance, so tutor, message and window
		/// state are shared between them.
		/// </summary>
		public void ShowBakingTutorialSceneFlowUI()
		{
			tutorialSceneFlowView.Show();
		}

		public void HideBakingTutorialSceneFlowUI()
		{
			tutorialSceneFlowView.Hide();
		}

		public void ShowBakingTutorialSceneFlowTutorUI()
		{
			tutorialSceneFlowView.ShowTutor();
		}

		public void HideBakingTutorialSceneFlowTutorUI()
		{
			tutorialSceneFlowView.HideTutor();
		}

		public void UpdateBakingTutorSceneFlowMessage(string headerLocalizationKey, string messageLocalizationKey)
		{
			tutorialSceneFlowView.UpdateMessage(headerLocalizationKey, messageLocalizationKey);
		}

		public void ShowBakingTutorSceneFlowMessage(string headerLocalizationKey, string messageLocalizationKey)
		{
			tutorialSceneFlowView.ShowMessage(headerLocalizationKey, messageLocalizationKey);
		}

		/// <summary>
		/// Calls HideMessage on the scene-flow view, which also mutes the speech sound for the
		/// content refresh.
		/// </summary>
		public void HideShowBakingTutorSceneFlowMessage()
		{
			tutorialSceneFlowView.HideMessage();
		}

		public void ShowBakingTutorSceneFlowHint()
		{
			tutorialSceneFlowView.ShowBakingTutorSceneFlowHint();
		}

		public void HideBakingTutorSceneFlowHint()
		{
			tutorialSceneFlowView.HideBakingTutorSceneFlowHint();
		}
	}
}
