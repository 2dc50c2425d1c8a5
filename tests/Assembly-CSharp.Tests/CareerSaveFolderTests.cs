using System;
using System.IO;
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
}
