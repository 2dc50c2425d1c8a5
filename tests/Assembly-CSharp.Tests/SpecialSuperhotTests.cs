using System.Linq;
using CS;
using CS.GUI;
using CS.GUI.GameModes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class SpecialSuperhotTests
{
	private static T Part<T>(string name) where T : Component
	{
		return SpecialModeScene.Add<T>(name);
	}

	// The menu's Superhot window with one recipe tile, as the menu scene holds it.
	private static GUISuperhotElement MenuTile(Recipe recipe)
	{
		var menu = Part<GUIMenu>("Menu");
		menu.enabled = false;
		var modes = Part<GUIGameModesWindow>("Game modes");
		modes.enabled = false;
		var superhot = Part<GUISuperhot>("Superhot");
		superhot.enabled = false;
		SpecialModeScene.Set(menu, "gameModes", modes);
		SpecialModeScene.Set(modes, "superhotUI", superhot);
		var tile = new GameObject("Tile");
		tile.SetActive(false);
		var element = tile.AddComponent<GUISuperhotElement>();
		element.btnPlay = Part<Button>("Play");
		element.btnNativeLeaderboards = Part<Button>("Native");
		SpecialModeScene.Set(element, "loadingDataIcon", new GameObject("Loading"));
		SpecialModeScene.Set(element, "highlightFrame", new GameObject("Frame"));
		SpecialModeScene.Set(element, "imgRecipe", Part<Image>("Image"));
		foreach (string text in new[] { "txtRecipeName", "txtGlobalScore", "txtLocalScore", "txtPersonalScore" })
		{
			SpecialModeScene.Set(element, text, Part<AutoLocalizedText>(text));
		}
		tile.SetActive(true);
		element.Init(recipe, 0, 0, 0);
		return element;
	}

	[Fact]
	public void ARunStartedFromItsPlayButtonTakesThePenaltyWhenAThrownItemHitsThePlayer()
	{
		PlayerPrefs.SetInt("SuperhotTutorialSelectionPrefID", 0);
		SpecialModeScene.Start(SpecialModeScene.LeaderboardsRoom);
		Recipe recipe = Game.Configurations.Common.Recipes.GetRecipesByContentID("superhot").First();
		GUISuperhotElement tile = MenuTile(recipe);

		tile.btnPlay.onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => LeaderboardsManager.Me != null && LeaderboardsManager.Me.CurrentRecipe != null, 2000));
		Assert.Equal(GameState.SuperhotMode, GameManager.Me.GameState);
		Assert.Equal("SuperhotKitchen", GameManager.Me.KitchenID);
		Assert.Same(recipe, LeaderboardsManager.Me.CurrentRecipe);

		// An item thrown by a cardboard, marked as the thrower marks it, hits the player.
		Player.Me.gameObject.AddComponent<Rigidbody>();
		var playerCollider = Player.Me.gameObject.AddComponent<CapsuleCollider>();
		var item = new GameObject("Thrown cup");
		item.AddComponent<Rigidbody>();
		item.AddComponent<DummyMovable>();
		var thrown = item.AddComponent<SuperhotCardboardThrownMovable>();
		thrown.Initialize(5f);
		Assert.False(item.GetComponent<Rigidbody>().useGravity);
		float time = LeaderboardsManager.GameTime;

		thrown.SendMessage("OnTriggerEnter", playerCollider);

		Assert.Equal(time + 5f, LeaderboardsManager.GameTime, 3);
		EngineLoop.Step();
		Assert.Null(item.GetComponent<SuperhotCardboardThrownMovable>());
		Assert.True(item.GetComponent<Rigidbody>().useGravity);
	}
}
