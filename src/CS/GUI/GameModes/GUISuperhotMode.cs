/*
 * Menu panel for the Superhot mode. It keeps a tutorial arrow in player prefs, defaulting to 1,
 * and Play runs the base behaviour before calling SuperhotMode on the game modes window.
 */
using UnityEngine;

namespace CS.GUI.GameModes
{
	public class GUISuperhotMode : GUIGameMode
	{
		public const string TutorialSelectionPrefID = "SuperhotTutorialSelectionPrefID";
		
		[SerializeField] private GUISettingsArrows tutorialSelection;

		public override void Init()
		{
			base.Init();
		}

		public override void Show()
		{
			base.Show();
			tutorialSelection.Value = PlayerPrefs.GetInt(TutorialSelectionPrefID, 1);
		}

		public override void Hide()
		{
			base.Hide();
			PlayerPrefs.SetInt(TutorialSelectionPrefID, tutorialSelection.Value);
		}

		protected override void Play()
		{
			base.Play();
			GUIMenu.Me.GameModesUI.SuperhotMode();
		}
	}
}
