/*
 * Runs the game's start and builds its main menu by hand, checking after each scenario that
 * nothing logged an error. One test calls the program's entry point and checks that the static
 * game services were filled. The other tests create menu widgets through the scene helpers, set
 * their private fields by name, act through button clicks, and read the resulting state back. The
 * popup test calls StartMenu twice, so the second start sees whatever the first left stored under
 * the popup's key.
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
		// Resets the loop so Main does not start on the state an earlier test in the shared Engine
		// collection left behind.
		EngineLoop.Reset();

		using var errors = new LoggedErrors();
		// An exit code of 0 counts as success; the asserts after it only check that initialization
		// ran and filled the static services.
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
		// The holder stays inactive while the windows are built, so none of them wakes before its
		// fields are set; activating it later wakes them all at once.
		holder.SetActive(false);
		// Makes a window under the holder and deactivates the window's own object, so it is still
		// closed once the holder turns on.
		Component Closed(System.Type type)
		{
			Component window = CareerScene.Widget(type, type.Name, holder.transform);
			window.gameObject.SetActive(false);
			return window;
		}
		var popup = (GUIMainMenuInformationPopup)Closed(typeof(GUIMainMenuInformationPopup));
		// The popup keeps its seen mark under this key, and the popup test relies on that mark
		// lasting from one start to the next.
		CareerScene.Set(popup, "contentID", "main_menu_information");
		CareerScene.Set(popup, "playerPrefsKey", "MainMenuInformationPopupShown");
		var settings = (GUISettings)Closed(typeof(GUISettings));
		CareerScene.Set(settings.GeneralSettings, "twitterStyleSheet", ScriptableObject.CreateInstance<GUIStylesheet>());
		// Each pair names the menu field that receives the window.
		CareerScene.Make<GUIMenu>("Menu", ("mainMenu", Closed(typeof(GUIMainMenu))), ("settings", settings), ("credits", Closed(typeof(GUICredits))),
			("gameModes", Closed(typeof(GUIGameModesWindow))), ("gameLoad", Closed(typeof(GUISaveLoad))), ("tutorialLoad", Closed(typeof(GUILoadTutorialPhase))), ("mainMenuInformationPopup", popup));
		holder.SetActive(true);
		var background = CareerScene.Widget(typeof(GUIMainMenuBackgroundController), "Background", null);
		foreach (string button in new[] { "animationButton", "backgroundButton" })
		{
			// Each of the background's two sprite-swap buttons gets an Image of its own.
			SpecialModeScene.Get<SpriteSwapButton>(background, button).image = SpecialModeScene.Add<Image>(button);
		}
		// Two frames let the woken components run before the popup's active state is read.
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

		// A second start builds a fresh scene, and this time the popup stays closed because the
		// first one was seen.
		Assert.False(StartMenu().gameObject.activeSelf);
		Assert.Empty(errors.All);
	}

	// A game mode's panel, hidden as its Hide leaves it, opened by a click on its menu button: its option row and
	// the play button below it are linked for up and down.
	[Fact]
	public void AGameModeOpenedFromItsMenuButtonLinksItsOptionRowsToThePlayButton()
	{
		using var errors = new LoggedErrors();
		SpecialModeScene.Start();
		SpecialModeScene.Add<UnityEngine.EventSystems.EventSystem>("Event system");
		var mode = (GUIGameMode)CareerScene.Widget(typeof(GUIGameMode), "Mode", null);
		var data = ScriptableObject.CreateInstance<GameModeData>();
		data.nameLocID = "setting_on";
		data.descriptionLocID = "setting_on";
		data.localizedBannerSprites = new System.Collections.Generic.List<GameModeData.LocalizedSpriteRecord>();
		CareerScene.Set(mode, "gameModeData", data);
		var content = SpecialModeScene.Get<CanvasGroup>(mode, "content");
		var row = (Button)CareerScene.Widget(typeof(Button), "Row", content.transform);
		CareerScene.Set(mode, "selectables", new System.Collections.Generic.List<Selectable> { row });
		// The content object is left inactive, as Hide leaves it, so the click has to reopen it.
		content.gameObject.SetActive(false);
		var menuButton = (GUIGameModeButton)CareerScene.Widget(typeof(GUIGameModeButton), "Mode button", null);
		GUIGameMode selected = null;
		// The callback records which mode the menu button's click selects.
		mode.Init(menuButton, m => selected = m);

		SpecialModeScene.Get<Button>(menuButton, "button").onClick.Invoke();

		Assert.Same(mode, selected);
		Assert.True(content.gameObject.activeSelf);
		var play = SpecialModeScene.Get<TextButton>(mode, "playButton");
		// With a single row, down from the row leads to the play button and up from the play
		// button leads back to the row.
		Assert.Same(play, row.navigation.selectOnDown);
		Assert.Same(row, play.navigation.selectOnUp);
		Assert.Empty(errors.All);
	}

	// An option row of a mode's extra settings given new texts with the value it already holds shows the new text
	// of that value, and tells its listener the value with the row's new index.
	[Fact]
	public void AnExtraSettingRowGivenNewTextsWithItsValueShowsTheNewText()
	{
		using var errors = new LoggedErrors();
		SpecialModeScene.Start();
		SpecialModeScene.Add<UnityEngine.EventSystems.EventSystem>("Event system");
		var holder = new GameObject("Extra settings");
		// The inactive holder lets the row's stylesheet and text values be set before the row
		// wakes.
		holder.SetActive(false);
		var row = (GUISettingsArrowsCustomizable)CareerScene.Widget(typeof(GUISettingsArrowsCustomizable), "Row", holder.transform);
		var style = ScriptableObject.CreateInstance<GUIStylesheet>();
		style.image = new GameObject("Bar").AddComponent<Image>();
		CareerScene.Set(row, "stylesheet", style);
		row.TextValues = new[] { "setting_off", "setting_on" };
		holder.SetActive(true);
		var changes = new System.Collections.Generic.List<(int value, int index)>();
		row.OnValueChangedWithPref += (value, index) => changes.Add((value, index));
		var label = SpecialModeScene.Get<Text>(row, "valueText");

		// Value 1 picks the second text of the row's array, so the label shows the localized
		// setting_on.
		row.SetData("setting_on", 0, 1);
		Assert.Equal(Localization.Get("setting_on"), label.text);
		// The same value 1 against the new array picks its second entry, boxofstuff_buy, and the
		// listener receives (value 1, index 1).
		row.SetData("setting_off", 1, 1, new[] { "play", "boxofstuff_buy" });

		Assert.Equal(Localization.Get("boxofstuff_buy"), label.text);
		Assert.Equal((1, 1), changes[changes.Count - 1]);
		Assert.Empty(errors.All);
	}
}
