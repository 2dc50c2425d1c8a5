/*
 * Checks the game's start: Program.Main returns 0 and leaves the initializer, configurations and
 * kitchen services in place. StartMenu builds the main-menu scene with every window closed and
 * gives the background's sprite buttons their images. The popup test sees the information popup
 * open on a first start and closes it with its button. On a second start the popup stays closed,
 * because the seen mark is stored under the popup's pref key.
 */
using CS.GUI;
using CS.GUI.GameModes;
using CS.GUI.Settings;
using Initialization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class StartTests
{
	[Fact]
	public void TheStartInitializesTheGame()
	{
		EngineLoop.Reset();

		using var errors = new LoggedErrors();
		Assert.Equal(0, Program.Main());
		Assert.True(GameInitializer.Initialized);
		Assert.NotNull(Game.Configurations);
		Assert.NotNull(Game.KitchenServices);
		Assert.Empty(errors.All);
	}

	// The menu scene started as the game starts: its windows closed, the information popup among them
	// (its content and the key of its seen mark), and the background whose buttons follow the windows.
	private static GUIMainMenuInformationPopup StartMenu()
	{
		SpecialModeScene.Start();
		SpecialModeScene.Add<UnityEngine.EventSystems.EventSystem>("Event system");
		var socialMedia = SpecialModeScene.Add<SocialMediaManager>("Social media");
		socialMedia.TwitterData = socialMedia.gameObject.AddComponent<TwitterData>();
		SpecialModeScene.Add<Hintorial>("Hintorial");
		var holder = new GameObject("Menu windows");
		// The holder stays inactive while the windows are made and wired, so none of them wakes
		// before GUIMenu holds them all.
		holder.SetActive(false);
		Component Closed(System.Type type)
		{
			Component window = CareerScene.Widget(type, type.Name, holder.transform);
			// Each window is turned off on its own, so activating the holder later does not show
			// it.
			window.gameObject.SetActive(false);
			return window;
		}
		var popup = (GUIMainMenuInformationPopup)Closed(typeof(GUIMainMenuInformationPopup));
		CareerScene.Set(popup, "contentID", "main_menu_information");
		CareerScene.Set(popup, "playerPrefsKey", "MainMenuInformationPopupShown");
		var settings = (GUISettings)Closed(typeof(GUISettings));
		CareerScene.Set(settings.GeneralSettings, "twitterStyleSheet", ScriptableObject.CreateInstance<GUIStylesheet>());
		CareerScene.Make<GUIMenu>("Menu", ("mainMenu", Closed(typeof(GUIMainMenu))), ("settings", settings), ("credits", Closed(typeof(GUICredits))),
			("gameModes", Closed(typeof(GUIGameModesWindow))), ("gameLoad", Closed(typeof(GUISaveLoad))), ("tutorialLoad", Closed(typeof(GUILoadTutorialPhase))), ("mainMenuInformationPopup", popup));
		holder.SetActive(true);
		var background = CareerScene.Widget(typeof(GUIMainMenuBackgroundController), "Background", null);
		foreach (string button in new[] { "animationButton", "backgroundButton" })
		{
			SpecialModeScene.Get<SpriteSwapButton>(background, button).image = SpecialModeScene.Add<Image>(button);
		}
		// Two frames let the menu's start-up run and decide about the popup before its state is
		// read.
		EngineLoop.Step(2);
		return popup;
	}

	[Fact]
	public void TheMenusFirstStartShowsTheInformationPopupItsCloseButtonClosesItAndTheNextStartDoesNot()
	{
		using var errors = new LoggedErrors();
		GUIMainMenuInformationPopup popup = StartMenu();
		Assert.True(popup.gameObject.activeSelf);
		SpecialModeScene.Get<Button>(popup, "closeButton").onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => !popup.gameObject.activeSelf, 300));

		// The second StartMenu builds a new scene; only the stored seen mark keeps its popup
		// closed.
		Assert.False(StartMenu().gameObject.activeSelf);
		Assert.Empty(errors.All);
	}
}
