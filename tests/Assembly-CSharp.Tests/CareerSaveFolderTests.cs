using System;
using System.IO;
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerSaveFolderTests
{
	[Fact]
	public void ACareerSavedByTheGameIsListedAndContinuedWithItsCashAndFameAndAPhotoGoesToTheScreenshotsFolder()
	{
		string home = Environment.GetEnvironmentVariable("HOME");
		string folder = Path.Combine(TestDataFolder.Home, "career-saves-" + Guid.NewGuid().ToString("N"));
		// The game keeps its saves and photos under the documents folder of the user's home.
		TestDataFolder.MakeHome(folder);
		Environment.SetEnvironmentVariable("HOME", folder);
		try
		{
			using var errors = new LoggedErrors();
			CareerScene.Play();
			PlayerStats.Me.ForceSetCash(777f);
			PlayerStats.Me.ChangeFame(55);
			int fame = PlayerStats.Me.fame;

			Game.SaveLoadManager.Save("second");

			Assert.True(Game.SaveLoadManager.SaveExists("second"));
			Assert.Contains(Path.Combine(Game.Saves.SavePath, "second" + Game.SaveLoadManager.SaveFileExtension), Game.SaveLoadManager.GetSaveFiles());

			// The main menu's continue card points its button at the last save; the kitchen that it
			// opens has its photo camera.
			PlayerStats.Me.ForceSetCash(1f);
			UnityEngine.Object.DontDestroyOnLoad(new GameObject("PhotoCamera").AddComponent<PhotoModeCamera>());
			bool loaded = false;
			GameManager.Me.SaveLoaded += () => loaded = true;
			var continueButton = new GameObject("Continue").AddComponent<Button>();
			CareerScene.Make<LastSaveLoader>("LastSave", ("saveImage", new GameObject("Image").AddComponent<Image>()),
				("saveName", new GameObject("Name").AddComponent<AutoLocalizedText>()), ("saveDate", new GameObject("Date").AddComponent<AutoLocalizedText>()),
				("gameMode", new GameObject("Mode").AddComponent<AutoLocalizedText>()), ("continueButton", continueButton));
			continueButton.onClick.Invoke();

			Assert.True(EngineLoop.StepUntil(() => loaded, 2000));
			Assert.Equal(777f, PlayerStats.Me.Cash);
			Assert.Equal(fame, PlayerStats.Me.fame);

			// A photo taken in photo mode is kept from its dialog.
			new GameObject("PhotoModeEffects").AddComponent<PhotoModeEffects>();
			var label = new GameObject("Path").AddComponent<TMPro.TextMeshProUGUI>();
			var dialog = CareerScene.Make<GUIPhotomodeScreenshotDialogBase>("ScreenshotDialog", ("image", new GameObject("Photo").AddComponent<Image>()),
				("screenshotSavePathPopUp", new GameObject("PathPopUp").AddComponent<CanvasGroup>()), ("screenshotSavePathLabel", label));
			dialog.Show(new Texture2D(16, 9));
			dialog.Save();
			string photo = label.text;

			Assert.Equal(Path.Combine(Game.Saves.BaseGameDataDirectory, "Screenshots"), Path.GetDirectoryName(photo));
			Assert.True(File.Exists(photo));
			// Nothing is logged but the analytics manager's report, as the kitchen is left for the save, that the
			// kitchen's GUI went before the recipe menu's service that it lets go of.
			Assert.All(errors.All, error => Assert.StartsWith("GUIMenuSelection singleton is null", error));
		}
		finally
		{
			Environment.SetEnvironmentVariable("HOME", home);
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void ACopyOfASaveIsListedDirectlyBelowItsSource()
	{
		string home = Environment.GetEnvironmentVariable("HOME");
		string folder = Path.Combine(TestDataFolder.Home, "career-saves-" + Guid.NewGuid().ToString("N"));
		TestDataFolder.MakeHome(folder);
		Environment.SetEnvironmentVariable("HOME", folder);
		try
		{
			using var errors = new LoggedErrors();
			CareerScene.Play();
			Game.SaveLoadManager.Save("older");
			File.SetLastWriteTime(Path.Combine(Game.Saves.SavePath, "older" + Game.SaveLoadManager.SaveFileExtension), DateTime.Now.AddHours(-1));
			Game.SaveLoadManager.Save("newer");

			// The load window lists the saves newest first; a click on a row selects it.
			new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
			var window = (GUISaveLoad)CareerScene.Widget(typeof(GUISaveLoad), "SaveLoad", GUIKitchen.Me.transform);
			var prefab = SpecialModeScene.Get<GUISaveLoadElement>(window, "elementPrefab");
			// A row, as its prefab gives it, is a button with its selection animation.
			prefab.gameObject.AddComponent<Animator>();
			prefab.gameObject.AddComponent<GUISelectionAnimatorLocker>();
			prefab.gameObject.AddComponent<Button>();
			// The selected save's details show its difficulty.
			var info = SpecialModeScene.Get<GUISaveInfo>(window, "saveInfo");
			CareerScene.Set(SpecialModeScene.Get<GUIDifficultyLevel>(info, "difficultyLevel"), "normalSprites", new Sprite[1]);
			window.Show(true, null, () => { });
			EngineLoop.Step(2);
			Transform content = SpecialModeScene.Get<Transform>(window, "contentParent");
			Assert.Equal(new[] { "newer", "older" }, Rows(content));

			// The player picks the newer save, copies it and names the copy.
			content.GetChild(0).GetComponent<GUISaveLoadElement>().ClickAction();
			SpecialModeScene.Get<Button>(window, "copyButton").onClick.Invoke();
			var popup = SpecialModeScene.Get<CS.GUI.Popups.GUINewSaveNamePopup>(window, "newSaveNamePopup");
			SpecialModeScene.Get<TMPro.TMP_InputField>(popup, "InputFieldObj").text = "copy";
			SpecialModeScene.Get<Button>(popup, "btnAccept").onClick.Invoke();
			EngineLoop.Step(2);

			Assert.Equal(new[] { "newer", "copy", "older" }, Rows(content));
			Assert.Empty(errors.All);
		}
		finally
		{
			Environment.SetEnvironmentVariable("HOME", home);
			Directory.Delete(folder, true);
		}
	}

	private static string[] Rows(Transform content)
	{
		return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<GUISaveLoadElement>().Data.name).ToArray();
	}
}
