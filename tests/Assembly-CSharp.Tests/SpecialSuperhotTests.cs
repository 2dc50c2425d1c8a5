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
	// The menu's Superhot window with one recipe tile, as the menu scene holds it.
	private static GUISuperhotElement MenuTile(Recipe recipe)
	{
		var menu = SpecialModeScene.Add<GUIMenu>("Menu");
		menu.enabled = false;
		var modes = SpecialModeScene.Add<GUIGameModesWindow>("Game modes");
		modes.enabled = false;
		var superhot = SpecialModeScene.Add<GUISuperhot>("Superhot");
		superhot.enabled = false;
		CareerScene.Set(menu, "gameModes", modes);
		CareerScene.Set(modes, "superhotUI", superhot);
		var tile = new GameObject("Tile");
		tile.SetActive(false);
		var element = tile.AddComponent<GUISuperhotElement>();
		element.btnPlay = SpecialModeScene.Add<Button>("Play");
		element.btnNativeLeaderboards = SpecialModeScene.Add<Button>("Native");
		CareerScene.Set(element, "loadingDataIcon", new GameObject("Loading"));
		CareerScene.Set(element, "highlightFrame", new GameObject("Frame"));
		CareerScene.Set(element, "imgRecipe", SpecialModeScene.Add<Image>("Image"));
		foreach (string text in new[] { "txtRecipeName", "txtGlobalScore", "txtLocalScore", "txtPersonalScore" })
		{
			CareerScene.Set(element, text, SpecialModeScene.Add<AutoLocalizedText>(text));
		}
		tile.SetActive(true);
		element.Init(recipe, 0, 0, 0);
		return element;
	}

	// The Superhot kitchen's cardboard spawner: a square area before the player, the shipped tuning
	// and the cardboard prefab (a dissolving figure with the point it throws from), as the scene holds them.
	private static void CardboardRoom()
	{
		SpecialModeScene.LeaderboardsRoom();
		// The prefab waits outside the live scene (under an inactive holder), its clones come alive.
		var assets = new GameObject("Prefabs");
		assets.SetActive(false);
		var prefab = new GameObject("Cardboard");
		prefab.transform.SetParent(assets.transform);
		prefab.AddComponent<BoxCollider>();
		var throwFrom = new GameObject("Throw from").AddComponent<SpawnPoint>();
		throwFrom.transform.SetParent(prefab.transform);
		throwFrom.transform.localPosition = new Vector3(0f, 1f, 0f);
		var cardboard = prefab.AddComponent<CS.Gallarix.CardboardBehaviour>();
		var renderer = prefab.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = new Material(Shader.Find("Dissolve"));
		CareerScene.Set(cardboard, "renderer", renderer);
		CareerScene.Set(cardboard, "throwFromSpawnpoint", throwFrom);
		// The player's body, which tells a thrown item that it hit the player.
		Player.Me.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		var spawnerObject = new GameObject("Cardboards");
		spawnerObject.SetActive(false);
		spawnerObject.transform.position = new Vector3(0f, 0f, 5f);
		var edges = new System.Collections.Generic.List<Transform>();
		foreach (var corner in new[] { new Vector3(-2f, 0f, 4f), new Vector3(2f, 0f, 4f), new Vector3(2f, 0f, 8f), new Vector3(-2f, 0f, 8f) })
		{
			var edge = new GameObject("Edge").transform;
			edge.position = corner;
			edges.Add(edge);
		}
		var spawner = spawnerObject.AddComponent<CS.Gallarix.CardboardsSpawner>();
		CareerScene.Set(spawner, "cardboardData", Resources.Load<CS.Gallarix.CardboardsData>("Superhot/CardboardsData"));
		CareerScene.Set(spawner, "prefabToSpawn", prefab);
		CareerScene.Set(spawner, "spawnAreaEdges", edges);
		spawnerObject.SetActive(true);
	}

	[Fact]
	public void ARunStartedFromItsPlayButtonTakesThePenaltyWhenAThrownItemHitsThePlayerAndScoresTheChickenFriedInOilAndServed()
	{
		PlayerPrefs.SetInt("SuperhotTutorialSelectionPrefID", 0);
		using var errors = new LoggedErrors();
		SpecialModeScene.Start(CardboardRoom);
		Recipe recipe = Game.Configurations.Common.Recipes.GetRecipesByContentID("superhot").First();
		GUISuperhotElement tile = MenuTile(recipe);

		tile.btnPlay.onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => LeaderboardsManager.Me != null && LeaderboardsManager.Me.CurrentRecipe != null, 2000));
		Assert.Equal(GameState.SuperhotMode, GameManager.Me.GameState);
		Assert.Equal("SuperhotKitchen", GameManager.Me.KitchenID);
		Assert.Same(recipe, LeaderboardsManager.Me.CurrentRecipe);

		// A cardboard appears in the area and throws an ingredient of the recipe at the player.
		SuperhotCardboardThrownMovable thrown = null;
		Assert.True(EngineLoop.StepUntil(() => (thrown = Object.FindObjectOfType<SuperhotCardboardThrownMovable>()) != null, 1200));
		GameObject item = thrown.gameObject;
		Assert.Contains(item.GetComponent<ProductPart>().ID, recipe.GetRecipeNeededProducts(true));
		Assert.False(item.GetComponent<Rigidbody>().useGravity);
		Assert.True(item.GetComponent<Rigidbody>().velocity.magnitude > 0f);
		float time = LeaderboardsManager.GameTime;

		// Its flight (not simulated) ends at the player, whose body the physics messages report.
		item.transform.position = Player.Me.transform.position;
		EngineLoop.Step(3);

		float penalty = Resources.Load<CS.Gallarix.CardboardsData>("Superhot/CardboardsData").enemyPlayerHitTimePenalty;
		Assert.InRange(LeaderboardsManager.GameTime - time, penalty, penalty + 0.5f);
		Assert.Null(item.GetComponent<SuperhotCardboardThrownMovable>());
		Assert.True(item.GetComponent<Rigidbody>().useGravity);

		// The player fries the recipe's chicken breast in the oil poured into the pan on a lit burner, puts it on a plate
		// and sets the plate on the counter, which stops the clock and sends the dish out to be scored for the run.
		Career2CheckoutTests.Counter(new Vector3(-1.5f, 0f, 3f));
		Container plate = Career2CheckoutTests.Utensil(100, new Vector3(1.5f, 0f, 4f));
		Container pan = Career2CheckoutTests.Utensil(101, new Vector3(0f, 0f, 3f));
		CareerStoveAndFireTests.Flame(new Vector3(0f, -0.06f, 3f), 0.05f).constHeat = 2000f;
		ProductPart chicken = CareerStoveAndFireTests.FryChickenInOil(pan, CareerNewKitchenTests.Place(new Vector3(1.5f, 0f, 3f)));
		// It tastes of the oil it was fried in.
		Assert.True(chicken.stats.CondenseTastes()[6] > 0f);
		Career2CheckoutTests.PutHotOnThePlate(chicken, plate);
		Recipes.RecipeScoreData score = CareerNewKitchenTests.Serve(plate);
		var summary = SpecialModeScene.Get<GUILeaderboardsSummary>(LeaderboardsUI.Me, "summary");
		Assert.True(EngineLoop.StepUntil(() => summary.IsActive, 300));
		// The oil is a taste its recipe allows: no taste of the fried chicken is unwanted, and it tastes right.
		Recipes.Scoring.ProductDetailedScore fried = score.dishComponentsScores.Single().productsDetails.Single();
		Assert.DoesNotContain(fried.TasteDetails.Tastes, t => t.ScoreOutcomeType == Recipes.Scoring.ProductScoreOutcomeType.Unwanted);
		Assert.Equal(1f, fried.TasteDetails.Score01);
		summary.CloseWindow();
		Assert.Empty(errors.All);
	}
}
