/*
 * Menu panel for the leaderboards mode. Show restores the tutorial and perks arrows from player
 * prefs, each defaulting to 1, and Hide saves both back. Play calls Leaderboards on the game modes
 * window, which hides the menu and returns to it on back.
 */
using CS.Analytics.Events;
using FENRATRA.Analytics;
using FENRATRA.Analytics.Templates;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI.GameModes
{
	public class GUILeaderboardsGameMode : GUIGameMode
	{
		public const string tutorialSelectionPrefID = "tutorialLeaderboards";
		public const string perksSelectionPrefID = "perksLeaderboards";
		[SerializeField] protected GUISettingsArrows tutorialSelection;
		[SerializeField] protected GUISettingsArrows perksSelection;

		protected override void Play()
		{
			GUIMenu.Me.GameModesUI.Leaderboards();
		}

		public override void Show()
		{
			base.Show();
			
			tutorialSelection.Value = PlayerPrefs.GetInt(tutorialSelectionPrefID, 1);
			perksSelection.Value =  PlayerPrefs.GetInt(perksSelectionPrefID, 1);

			// Only when the panel opens while the joystick accept button is still held is
			// SetNavigation called with 1.
			if (Game.Input.JoystickControl && Game.Input.UIAccept.GetButton())
			{
				SetNavigation(1);
			}
		}

		public override void Hide()
		{
			base.Hide();
			PlayerPrefs.SetInt(tutorialSelectionPrefID, tutorialSelection.Value);
			PlayerPrefs.SetInt(perksSelectionPrefID, perksSelection.Value);
		}
	}
}
