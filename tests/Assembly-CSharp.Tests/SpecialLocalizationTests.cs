using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SpecialLocalizationTests
{
	private static string UseFreshDataFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "tx-special-" + Guid.NewGuid().ToString("N"));
		Application.SetPersistentDataPath(folder);
		return folder;
	}

	private static void CacheLanguageFile(string language, string content)
	{
		File.WriteAllText(Path.Combine(Application.persistentDataPath, LanleTix.Extensions.MD5(language)), content);
	}

	private static void LeaveDataFolder(string folder)
	{
		Localization.language = "English";
		PlayerPrefs.DeleteKey("Language");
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
			CacheLanguageFile("german", "KEY:french\nmenu_play;Jouer\n");
			var label = new GameObject("Label").AddComponent<AutoLocalizedText>();
			label.text = "menu_play";
			Assert.Equal("menu_play", label.text);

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

			manager.StartCoroutine(LanguageManager.UpdateLanguage("Polish", ok => updated = ok));

			Assert.True(EngineLoop.StepUntil(() => updated.HasValue, 120));
			Assert.False(updated.Value);
			Assert.False(PlayerPrefs.HasKey("lang:polish"));
		}
		finally
		{
			LeaveDataFolder(folder);
		}
	}
}
