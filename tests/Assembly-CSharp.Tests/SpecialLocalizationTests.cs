/*
 * Checks localization in the engine: cached language files, the language update, the settings
 * dropdown and the texts shown in kitchens. The folder tests point the persistent data path at a
 * fresh folder and write cached files named by the MD5 of the language name. In finally they
 * restore English, drop the Language pref and delete the folder. The kitchen tests switch
 * Localization.language between English and Polish while hints, intercom messages, contest rows
 * and day-skip labels are on screen. They switch back to English in finally, so later tests in the
 * Engine collection start in English.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CS.GUI;
using CS.GUI.Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class SpecialLocalizationTests
{
	private static string UseFreshDataFolder()
	{
		// The GUID in "N" form keeps every test's folder unique, so files cached by one test are
		// never read by another.
		string folder = Path.Combine(TestDataFolder.Home, "tx-special-" + Guid.NewGuid().ToString("N"));
		Application.SetPersistentDataPath(folder);
		return folder;
	}

	private static void CacheLanguageFile(string language, string content)
	{
		// A cache file's first line "KEY:<name>" is its header. A file whose header names another
		// language is not used, as the German file in the first test shows.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, LanleTix.Extensions.MD5(language)), content);
	}

	private static void LeaveDataFolder(string folder)
	{
		Localization.language = "English";
		PlayerPrefs.DeleteKey("Language");
		// The path is reset to null before the folder is deleted recursively, together with
		// everything cached in it.
		Application.SetPersistentDataPath(null);
		Directory.Delete(folder, true);
	}

	[Fact]
	public void ADownloadedLanguageRelabelsTextsAndAFileWithAnotherLanguagesHeaderIsIgnored()
	{
		EngineLoop.Reset();
		string folder = UseFreshDataFolder();
		try
		{
			Localization.language = "English";
			CacheLanguageFile("polish", "KEY:polish\nmenu_play;Graj\n");
			// The German file's header names French, so German must fall back to the raw key.
			CacheLanguageFile("german", "KEY:french\nmenu_play;Jouer\n");
			var label = new GameObject("Label").AddComponent<AutoLocalizedText>();
			label.text = "menu_play";
			Assert.Equal("menu_play", label.text);

			// While the label is inactive the language change does not reach it; it switches to
			// the Polish text only once it is active again.
			label.gameObject.SetActive(false);
			Localization.language = "Polish";
			Assert.Equal("menu_play", label.text);
			label.gameObject.SetActive(true);
			Assert.Equal("Graj", label.text);

			Localization.language = "German";
			Assert.Equal("menu_play", label.text);
		}
		finally
		{
			LeaveDataFolder(folder);
		}
	}

	[Fact]
	public void ALanguageUpdateGivesUpWhenItsVersionCannotBeFetchedEvenWithAFileInCache()
	{
		EngineLoop.Reset();
		string folder = UseFreshDataFolder();
		try
		{
			CacheLanguageFile("polish", "KEY:polish\nmenu_play;Graj\n");
			var manager = new GameObject("Languages").AddComponent<LanguageManager>();
			bool? updated = null;

			// UpdateLanguage is a coroutine and needs a live MonoBehaviour to run it; the callback
			// turns updated from null into the result.
			manager.StartCoroutine(LanguageManager.UpdateLanguage("Polish", ok => updated = ok));

			Assert.True(EngineLoop.StepUntil(() => updated.HasValue, 120));
			Assert.False(updated.Value);
			// With the version fetch failed, no "lang:polish" pref is written, even though a
			// Polish file sits in the cache.
			Assert.False(PlayerPrefs.HasKey("lang:polish"));
		}
		finally
		{
			LeaveDataFolder(folder);
		}
	}

	[Fact]
	public void TheSettingsLanguageDropdownSwitchesTheShippedTextsBetweenEnglishAndPolish()
	{
		EngineLoop.Reset();
		string folder = UseFreshDataFolder();
		try
		{
			// Main loads the shipped configuration and texts, which the dropdown's options and
			// Localization.Get read below.
			Assert.Equal(0, Program.Main());
			Localization.language = "English";
			// The languages the settings scene's LanguageManager offers, as the scene holds them.
			CareerScene.Make<LanguageManager>("Languages", ("supportedLanguages", new List<Language>
			{
				new Language { ID = 0, CommonName = "English", NativeName = "English", SystemName = SystemLanguage.English },
				new Language { ID = 1, CommonName = "Polish", NativeName = "Polski", SystemName = SystemLanguage.Polish }
			}));
			var loading = new GameObject("Loading");
			// The loading screen starts inactive, and Choose waits until it is inactive again
			// after a pick, which is taken as the end of the switch.
			loading.SetActive(false);
			var dropdown = new GameObject("LanguageDropdown").AddComponent<Dropdown>();
			CareerScene.Make<GUISettingsLanguageControl>("Language", ("dropdown", dropdown), ("loadingScreen", loading));
			EngineLoop.Step();
			// The options hold the native names in list order, so index 1 picks Polish and index 0
			// picks English.
			Assert.Equal(new[] { "English", "Polski" }, dropdown.options.Select(option => option.text));
			Assert.Equal("Play", Localization.Get("play"));

			Choose(dropdown, 1, loading);
			Assert.Equal("Polish", Localization.language);
			Assert.Equal("Graj", Localization.Get("play"));

			Choose(dropdown, 0, loading);
			Assert.Equal("English", Localization.language);
			Assert.Equal("Play", Localization.Get("play"));
		}
		finally
		{
			LeaveDataFolder(folder);
		}
	}

	// The clock ticked as the kitchen ticks it, a quarter of a real second at a time.
	private static void Run(StandardTimeManager time, float realSeconds)
	{
		// Quarter steps add up exactly in binary floating point, so 61 seconds run 244 updates and
		// 480 seconds run 1920.
		for (float t = 0f; t < realSeconds; t += 0.25f)
		{
			time.UpdateDayTime(0.25f);
		}
	}

	// The text of the intercom's message on top.
	private static string IntercomText()
	{
		// Inactive panels are skipped and the last active one found is taken; with none shown the
		// result is null, which the callers wait out.
		IntercomTextPanel panel = UnityEngine.Object.FindObjectsOfType<IntercomTextPanel>().LastOrDefault(p => p.gameObject.activeInHierarchy);
		return panel == null ? null : panel.label.text;
	}

	[Fact]
	public void TheCareersStartHintAndTheServingsIntercomMessagesShowTheirTextsInEnglishAndAfterTheSwitchInPolish()
	{
		// The start hint's pref is zeroed before the career starts, so the hint begins from the
		// same stored value on every run.
		PlayerPrefs.SetInt("Hintorial_" + HintorialType.Start, 0);
		Localization.language = "English";
		GUIHintorialWindow hints = null;
		using var errors = new LoggedErrors();
		SpecialModeScene.Start(() =>
		{
			// The kitchen GUI's hint window, registered as the GUI's start registers it.
			hints = (GUIHintorialWindow)CareerScene.Widget(typeof(GUIHintorialWindow), "Hints", GUIKitchen.Me.transform);
			GUIKitchen.Me.hintorial = hints;
			hints.Init();
		});
		try
		{
			GameManager.Me.StartBaseCareer("BaseKitchen", 0, false);
			Assert.True(EngineLoop.StepUntil(() => hints != null && hints.IsActive, 2000));
			Assert.Equal("Welcome to your kitchen", hints.Title);
			Assert.StartsWith("Orders come in", hints.Description);
			Localization.language = "Polish";
			// Title is read again after the switch and already gives the Polish text while the
			// window stays open.
			Assert.Equal("Witaj w swojej kuchni", hints.Title);
			hints.CloseWindow();
			Localization.language = "English";

			// The serving's start is announced on the intercom once the preparation hours are over,
			// and in Polish its end once the serving hours are over.
			StandardTimeManager time = Game.CurrentClassicGameService.StandardTime;
			// 61 seconds of clock must carry the day past preparation, and the message then has up
			// to 600 frames to appear.
			Run(time, 61f);
			Assert.True(EngineLoop.StepUntil(() => IntercomText() != null, 600));
			Assert.Equal("The restaurant is open. Orders are coming in!", IntercomText());
			Localization.language = "Polish";
			// Eight minutes of clock, 480 seconds, run the serving hours out, and the closing
			// message is awaited in Polish.
			Run(time, 8f * 60f);
			Assert.True(EngineLoop.StepUntil(() => IntercomText() == "Restauracja zamknięta. Dokończ ostatnie zamówienia i posprzątaj.", 600));
		}
		finally
		{
			Localization.language = "English";
		}
		// Errors are checked after finally, once English is restored.
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheContestSummaryNamesTheElevenRivalsAndTheKitchenAndTheTVsDaySkipButtonNamesEachPhaseInEnglishAndPolish()
	{
		using var errors = new LoggedErrors();
		GUIContestSummary summary = null;
		CS.GUI.TV.TVUIDaySkipping skip = null;
		SpecialModeScene.Start(() =>
		{
			// The kitchen GUI's contest summary and the TV's day-skip panel (hidden until the TV shows it).
			var panel = new GameObject("Panel");
			panel.SetActive(false);
			summary = (GUIContestSummary)CareerScene.Widget(typeof(GUIContestSummary), "ContestSummary", GUIKitchen.Me.transform);
			GUIKitchen.Me.contestSummary = summary;
			skip = CareerScene.Make<CS.GUI.TV.TVUIDaySkipping>("DaySkip", ("panel", panel), ("btnSkipTime", SpecialModeScene.Add<Button>("Skip")),
				("text", SpecialModeScene.Add<AutoLocalizedText>("Label")), ("time", SpecialModeScene.Add<TMPro.TextMeshProUGUI>("Time")), ("tvBottomBar", new GameObject("Bar")),
				("pinRecipesHint", new GameObject("Pin hint")), ("clock", new GameObject("Clock")), ("recipesViewport", SpecialModeScene.Add<RectTransform>("Recipes")));
		});
		// For each language the list holds the sorted rivals, then the kitchen's row, then the
		// three phase labels.
		var shown = new Dictionary<string, List<string>>();
		try
		{
			GameManager.Me.StartBaseCareer("BaseKitchen", 0, false);
			Assert.True(EngineLoop.StepUntil(() => GameManager.DuringGame && Game.CurrentClassicGameService.StandardTime.timeRunning, 2000));
			foreach (string language in new[] { "English", "Polish" })
			{
				Localization.language = language;
				var rivals = new SortedSet<string>();
				string kitchen = null;
				// Contest days with the kitchen fifth: the podium's rivals are drawn from the eleven, then the kitchen's row.
				UnityEngine.Random.InitState(38);
				for (int day = 0; day < 40; day++)
				{
					// With place 5 and four scores, the first three spawned lines are the podium's
					// rivals and the last line is the kitchen's own row.
					summary.PrepareContestSummary(5, new List<float> { 9f, 8f, 7f, 4f }, new WI.PlayerStats.DayHistory(), null);
					List<GameObject> lines = SpecialModeScene.Get<List<GameObject>>(summary, "spawnedLines");
					rivals.UnionWith(lines.Take(3).Select(line => SpecialModeScene.Get<AutoLocalizedText>(line.GetComponent<GUIContestSummaryLine>(), "txtRestaurantName").text));
					kitchen = SpecialModeScene.Get<AutoLocalizedText>(lines.Last().GetComponent<GUIContestSummaryLine>(), "txtRestaurantName").text;
				}
				// The SortedSet orders the rivals by text, so with eleven rivals the kitchen's
				// name lands at index 11, where Skip(11) looks.
				shown[language] = rivals.Append(kitchen).ToList();
				foreach (DayTimeType phase in new[] { DayTimeType.Preparation, DayTimeType.Serve, DayTimeType.Clean })
				{
					skip.Show(phase);
					shown[language].Add(SpecialModeScene.Get<AutoLocalizedText>(skip, "text").text);
				}
			}
		}
		finally
		{
			Localization.language = "English";
		}

		// Eleven rivals, the kitchen and three phases give 15 texts.
		Assert.Equal(11 + 1 + 3, shown["English"].Count);
		Assert.Equal(shown["English"].Count, shown["Polish"].Count);
		// No text may be the same in both languages, and none may contain an underscore, which raw
		// keys carry.
		Assert.Empty(shown["English"].Intersect(shown["Polish"]));
		Assert.All(shown["English"].Concat(shown["Polish"]), text => Assert.DoesNotContain("_", text));
		Assert.Equal(new[] { "Your kitchen", "Skip the preparation", "Close the restaurant early", "Skip the cleaning" }, shown["English"].Skip(11));
		Assert.Equal(new[] { "Twoja kuchnia", "Pomiń przygotowania", "Zamknij restaurację wcześniej", "Pomiń sprzątanie" }, shown["Polish"].Skip(11));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void EveryIntercomMessageThatTheShippedEventsNameHasItsEnglishAndPolishText()
	{
		EngineLoop.Reset();
		try
		{
			var events = Resources.Load<CsimEventsAsset>("EventsData/CsimEventsAsset");
			// Every string property of every action of every shipped event is taken as an intercom
			// message key.
			string[] messages = events.events.SelectMany(e => e.actions).SelectMany(a => a.StringPropertiesValues).ToArray();
			Assert.NotEmpty(messages);
			foreach (string message in messages)
			{
				Localization.language = "English";
				string english = IntercomUtils.GetIntercomText(new IntercomAdvancedString(message, "1"));
				Localization.language = "Polish";
				// The English text must not still hold the intercom_ prefix, and the Polish text
				// must differ from it.
				Assert.DoesNotContain("intercom_", english);
				Assert.NotEqual(english, IntercomUtils.GetIntercomText(new IntercomAdvancedString(message, "1")));
			}
		}
		finally
		{
			Localization.language = "English";
		}
	}

	/// <summary>Opens the dropdown, picks the option and waits out the loading screen.</summary>
	private static void Choose(Dropdown dropdown, int option, GameObject loading)
	{
		// The click must open the list before a value is set. Assigning Dropdown.value raises
		// onValueChanged when the index changes, and Hide closes the list.
		dropdown.OnPointerClick(new PointerEventData(EventSystem.current));
		Assert.True(dropdown.IsExpanded);
		dropdown.value = option;
		dropdown.Hide();
		Assert.True(EngineLoop.StepUntil(() => !loading.activeSelf, 120));
	}
}
