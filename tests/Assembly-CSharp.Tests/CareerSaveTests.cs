/*
 * Checks that career data survives the game's save formats and lookups: player stats and version
 * written to a zip and loaded back, JSON objects stored by name in the saves folder, save JSON
 * limited to the game's own types, settings.ini with its clamped field of view and defaults, and
 * the object container's exact-type versus derived-type queries. Tests that touch files use a
 * fresh folder under the test home and delete it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LanleTix;
using Newtonsoft.Json;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerSaveTests
{
	/// <summary>
	/// ColdShelf derives from Shelf, so the container queries can tell an exact-type match from a
	/// derived one.
	/// </summary>
	private class Shelf : MonoBehaviour
	{
	}

	private class ColdShelf : Shelf
	{
	}

	[Fact]
	public void PlayerProgressSurvivesASaveFileAndAMissingFileLoadsNothing()
	{
		EngineLoop.Reset();
		string folder = Path.Combine(TestDataFolder.Home, "career-save-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		try
		{
			var manager = new SaveLoadManager();
			var stats = ScriptableObject.CreateInstance<PlayerStats>();
			// The engine's serializer leaves a serialized list empty, never null, as the game's player asset has it.
			stats.recipesHistory = new List<Recipes.RecipeHistory>();
			stats.ForceSetCash(1234.5f);
			stats.fame = 321;
			stats.fameLevel = 3;
			stats.dayHistory.Add(new PlayerStats.DayHistory { dayNum = 7, ordersReceived = 5, ordersFinished = 4 });
			var save = new CookingSave();
			save.toSave.Add(stats);
			save.toSave.Add(new VersionSave { version = "1.0.7" });
			string path = Path.Combine(folder, "career");

			// The zip is written under the name plus SaveFileExtension, while Load is given the
			// bare path.
			manager.WriteZip(path + manager.SaveFileExtension, manager.SaveInternal(save), save);
			CookingSave loaded = manager.Load(path, false);

			Assert.NotNull(loaded.md5);
			PlayerStats loadedStats = loaded.FindSaveData<PlayerStats>();
			// A different instance shows the stats were rebuilt from the file, not handed back
			// from the save in memory.
			Assert.NotSame(stats, loadedStats);
			Assert.Equal(1234.5f, loadedStats.Cash);
			Assert.Equal(321, loadedStats.fame);
			Assert.Equal(3, loadedStats.fameLevel);
			Assert.Equal(4, loadedStats.dayHistory[0].ordersFinished);
			Assert.Equal("1.0.7", loaded.FindSaveData<VersionSave>().version);

			// A save file that does not exist loads as null rather than throwing.
			Assert.Null(manager.Load(Path.Combine(folder, "missing"), false));
		}
		finally
		{
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void ObjectsWrittenToTheSavesFolderAreReadBackByName()
	{
		EngineLoop.Reset();
		// Main has to run and return 0 before Game.SaveLoadManager is used below.
		Assert.Equal(0, Program.Main());
		var path = new TweenCamera.TweenSave { points = new List<Vector3> { new Vector3(1f, 2f, 3f) }, angles = new List<Vector3> { Vector3.zero }, times = new List<float> { 2.5f } };

		// The object is serialized with the manager's own settings, so Load can read it back by
		// the name "cam" alone.
		Game.SaveLoadManager.SaveObjects("cam", JsonConvert.SerializeObject(path, Formatting.Indented, Game.SaveLoadManager.Settings));
		TweenCamera.TweenSave loaded = Game.SaveLoadManager.Load<TweenCamera.TweenSave>("cam");

		Assert.Equal(new Vector3(1f, 2f, 3f), loaded.points[0]);
		Assert.Equal(2.5f, loaded.times[0]);
	}

	[Fact]
	public void ASaveFileBringsBackOnlyTheGamesOwnTypes()
	{
		var manager = new SaveLoadManager();
		// The first type is the game's own; the second comes from the runtime library, and the
		// manager's settings refuse it with a JsonSerializationException.
		string own = "{\"$type\":\"VersionSave, Assembly-CSharp\",\"version\":\"1.0.7\"}";
		string other = "{\"$type\":\"System.Text.StringBuilder, System.Private.CoreLib\"}";

		Assert.Equal("1.0.7", ((VersionSave)JsonConvert.DeserializeObject<object>(own, manager.Settings)).version);
		Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<object>(other, manager.Settings));
		// The save's binary entries are read the same way.
		Assert.IsType<VersionSave>(Encoding.UTF8.GetBytes(own).ByteArrayToObject<object>());
		Assert.Throws<JsonSerializationException>(() => Encoding.UTF8.GetBytes(other).ByteArrayToObject<object>());
	}

	[Fact]
	public void SettingsAreWrittenToTheSettingsFileAndReadBackClampedOrFromTheDefaults()
	{
		EngineLoop.Reset();
		string folder = Path.Combine(TestDataFolder.Home, "career-settings-" + Guid.NewGuid().ToString("N"));
		// Settings go to the redirected persistent data path, and DeInitGlobal drops the cached
		// config, so the next access reads settings.ini again.
		Application.SetPersistentDataPath(folder);
		INI.DeInitGlobal();
		try
		{
			INI.GlobalConfig.SetFloat("video", "fov", 130f);
			INI.DeInitGlobal();
			Assert.True(File.Exists(Path.Combine(folder, "settings.ini")));
			// A stored 130 reads back as 110, the top of the allowed range; 75.5 lies inside it
			// and comes back unchanged.
			Assert.Equal(110f, Constants.GetCameraFov());

			INI.GlobalConfig.SetFloat("video", "fov", 75.5f);
			INI.DeInitGlobal();
			Assert.Equal(75.5f, Constants.GetCameraFov());

			// With the file gone, the field of view falls back to the default settings, 60.
			File.Delete(Path.Combine(folder, "settings.ini"));
			INI.DeInitGlobal();
			Assert.Equal(Constants.DefaultSettings.GetFloat("video", "fov", -1f), Constants.GetCameraFov());
			Assert.Equal(60f, Constants.GetCameraFov());
		}
		finally
		{
			INI.DeInitGlobal();
			Application.SetPersistentDataPath(null);
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}
	}

	[Fact]
	public void KitchenObjectsAreFoundByExactTypeUnlessDerivedTypesAreAskedFor()
	{
		EngineLoop.Reset();
		var container = new ObjectContainerService();
		Shelf shelf = new GameObject("Pantry").AddComponent<Shelf>();
		ColdShelf fridge = new GameObject("Fridge").AddComponent<ColdShelf>();
		// The fridge is registered first, so the derived query lists it before the shelf.
		container.RegisterObject(fridge);
		container.RegisterObject(shelf);

		Assert.Same(shelf, container.GetObject<Shelf>());
		Assert.Equal(new[] { shelf }, container.GetObjects<Shelf>());
		Assert.Equal(new Shelf[] { fridge, shelf }, container.GetObjects<Shelf>(true));
		Assert.Equal(new Shelf[] { fridge }, container.GetObjects<Shelf>(s => s.name == "Fridge", true));
		// Predicate queries on lists keep to the exact type unless derived types are asked for,
		// yet the single lookup below with a predicate does find the fridge.
		Assert.Empty(container.GetObjects<Shelf>(s => s.name == "Fridge"));
		Assert.Same(fridge, container.GetObject<Shelf>(s => s.name == "Fridge"));
		Assert.Same(fridge, container.GetObject<ColdShelf>("Fridge"));

		container.UnRegisterObject(shelf);
		// Only the ColdShelf is left, and a plain exact-type lookup does not return it.
		Assert.Null(container.GetObject<Shelf>());
	}
}
