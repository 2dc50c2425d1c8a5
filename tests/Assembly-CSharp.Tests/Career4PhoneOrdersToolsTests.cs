using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class Career4PhoneOrdersToolsTests
{
	// The kitchen's phone on its base, as the scene holds it, with its call window in the kitchen GUI.
	private static (PhoneBase, Phone) PhoneOnItsBase(Vector3 position)
	{
		int clickable = LayerMask.NameToLayer("Clickable");
		var destinations = new List<MovableDestination> { MovableDestination.UniqueID };
		PhoneBase phoneBase = CareerScene.Make<PhoneBase>("PhoneBase", ("movableDestinations", destinations), ("uniqueId", new List<int> { 1 }));
		phoneBase.gameObject.layer = clickable;
		phoneBase.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.02f, 0.2f);
		phoneBase.transform.position = position;
		var go = new GameObject("Phone") { layer = clickable };
		go.SetActive(false);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.2f, 0.1f);
		go.AddComponent<Rigidbody>();
		var prediction = new GameObject("CollisionPrediction") { layer = LayerMask.NameToLayer("PredictCollision") };
		prediction.transform.SetParent(go.transform, false);
		prediction.AddComponent<Rigidbody>().isKinematic = true;
		var shape = prediction.AddComponent<BoxCollider>();
		shape.size = new Vector3(0.1f, 0.2f, 0.1f);
		shape.isTrigger = true;
		prediction.AddComponent<CollisionPredictionController>();
		go.AddComponent<MovablePhysics>();
		Phone phone = go.AddComponent<Phone>();
		CareerScene.Set(phone, "uniqueId", 1);
		CareerScene.Set(phone, "movableDestinations", destinations);
		go.AddComponent<RegisterToSpawnPoint>().spawnPoint = phoneBase;
		go.SetActive(true);
		var call = (GUIPhoneCallWindow)CareerScene.Widget(typeof(GUIPhoneCallWindow), "PhoneCall", GUIKitchen.Me.transform);
		CareerScene.Set(call, "buttons", new List<GUIBasicButton>());
		GUIKitchen.Me.phoneCall = call;
		Assert.True(EngineLoop.StepUntil(() => phoneBase.spawn == (IMovable)phone, 300));
		return (phoneBase, phone);
	}

	[Fact]
	public void ThePhoneTakenFromItsBaseCallsARepairOfABrokenStoveAndPutBackEndsRepairMode()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		(PhoneBase phoneBase, Phone phone) = PhoneOnItsBase(new Vector3(-2f, 0.5f, 2f));
		Repairable stove = CareerKitchenJobsTests.WornStand(new Vector3(2f, 0.5f, 2f), 5000f);
		float cash = PlayerStats.Me.Cash;

		PlayerInput.ClickOn(phone);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)phone && !phone.IsMoving, 300));
		Assert.True(RepairMode.Me.IsActive);
		// The special action calls from the phone in hand: its call window opens, and a right click closes it.
		Input.SetKey(KeyCode.F, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.F, false);
		EngineLoop.Step();
		Assert.True(GUIKitchen.Me.phoneCall.IsActive);
		PlayerInput.Click(1);
		Assert.False(GUIKitchen.Me.phoneCall.IsActive);

		// Aimed at the broken stove, the wheel picks the second company, which the click hires.
		PlayerInput.AimAt(stove);
		Assert.Equal(RepairMode.IconMode.Repair, RepairMode.Me.iconMode);
		Input.SetAxis("Mouse ScrollWheel", -1f);
		EngineLoop.Step();
		Input.SetAxis("Mouse ScrollWheel", 0f);
		EngineLoop.Step(20);
		PlayerInput.Click();
		Assert.True(stove.DuringRepair);
		Assert.Equal(2, RepairCompanyList.Me.SelectedToHire.ID);
		// Half the condition missing, at 5 a percent times the second company's price.
		Assert.Equal(cash - 375f, PlayerStats.Me.Cash);

		PlayerInput.ClickOn(phoneBase);
		Assert.True(EngineLoop.StepUntil(() => phoneBase.spawn == (IMovable)phone && !phone.IsMoving, 300));
		Assert.Null(Player.Me.ActiveMovable);
		Assert.False(RepairMode.Me.IsActive);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheChickenRecipeIsOrderedOnAnOrdinaryDayAndOnItsContestsDay()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		SpecialModeScene.PassPreparation();
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me.currentRecipes.Any(r => r.ID == 1), 20000));

		// The chicken contest's day draws only its own recipes, the chicken with tomato among them.
		CareerScene.Play(contestId: 2);
		Assert.True(EventsManager.Me.ContestDay);
		SpecialModeScene.PassPreparation();
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me.currentRecipes.Any(r => r.ID == 1), 20000));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheKitchensToolsPutOnTheCountersAreWhereTheyWereWhenTheQuickSaveIsLoaded()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// The phone stays on its base, a scene object that the save holds by its place.
		PhoneOnItsBase(new Vector3(-2f, 0.5f, 2f));
		// The sponge and the hand blender come with the kitchen; each is put on a counter.
		List<MovableTool> tools = Object.FindObjectsOfType<MovableTool>().OrderBy(t => t.id).ToList();
		Assert.Equal(new[] { 13, 202 }, tools.Select(t => t.id));
		var places = new Dictionary<int, Vector3>();
		foreach (MovableTool tool in tools)
		{
			TableSpawnPoint counter = CareerScene.Make<TableSpawnPoint>("Counter " + tool.id);
			counter.gameObject.layer = LayerMask.NameToLayer("Clickable");
			counter.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.1f, 0.6f);
			counter.transform.position = new Vector3(tool.id == 13 ? -1f : 1f, 0f, 2f);
			PlayerInput.ClickOn(tool);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)tool && !tool.IsMoving, 300));
			PlayerInput.ClickOn(counter);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !tool.IsMoving, 300));
			places[tool.id] = tool.transform.position;
			Assert.True(Vector3.Distance(counter.transform.position, places[tool.id]) < 0.5f);
		}

		// The quick save key, a frame after the last put-down has given the clicks back.
		QuickSaveAndLoad();

		List<MovableTool> loadedTools = Object.FindObjectsOfType<MovableTool>().OrderBy(t => t.id).ToList();
		Assert.Equal(new[] { 13, 202 }, loadedTools.Select(t => t.id));
		foreach (MovableTool tool in loadedTools)
		{
			Assert.Equal(places[tool.id], tool.transform.position);
		}
		// Nothing but the analytics manager's report that the kitchen's GUI went before the recipe menu it lets go of.
		Assert.All(errors.All, error => Assert.StartsWith("GUIMenuSelection singleton is null", error));
	}

	/// <summary>
	/// The quick save key, a frame after the last put-down has given the clicks back, then the game loaded from that save.
	/// </summary>
	internal static void QuickSaveAndLoad()
	{
		EngineLoop.Step();
		Input.SetKey(KeyCode.F5, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.F5, false);
		bool loaded = false;
		GameManager.Me.SaveLoaded += () => loaded = true;
		GameManager.Me.LoadGame(Game.SaveLoadManager.GetLastSave().path, false);
		Assert.True(EngineLoop.StepUntil(() => loaded && GameManager.DuringGame, 2000));
	}
}
