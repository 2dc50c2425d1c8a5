using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Spawnpoints;
using Sushi;
using Sushi.GUI;
using UnityEngine;
using Xunit;
using Input = UnityEngine.Input;

[Collection("Engine")]
public class SushiCutTests : IDisposable
{
	public void Dispose()
	{
		Input.ResetAll();
		GamingPlatformManager.Reset();
	}

	private static readonly List<GameObject> inactive = new List<GameObject>();

	/// <summary>
	/// A part of the scene, awake once its fields are set (see <see cref="Activate"/>).
	/// </summary>
	private static T Part<T>(Transform parent, params (string name, object value)[] fields) where T : Component
	{
		var part = new GameObject(typeof(T).Name);
		part.SetActive(false);
		inactive.Add(part);
		part.transform.SetParent(parent, false);
		T component = part.AddComponent<T>();
		foreach ((string name, object value) in fields)
		{
			SushiKitchen.Set(component, name, value);
		}
		return component;
	}

	private static void Activate()
	{
		inactive.ForEach(x => x.SetActive(true));
		inactive.Clear();
	}

	private static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		EngineLoop.Step();
		Input.SetKey(key, false);
		EngineLoop.Step();
	}

	/// <summary>
	/// The kitchen's sushi knife, as the scene holds it, in the player's hand: its blade cuts across its own x axis.
	/// </summary>
	private static KnifeBetter KnifeInHand()
	{
		KnifeBetter knife = Knife(Vector3.zero);
		Assert.True(ActionsManager.Me.Pick(knife));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)knife && !knife.IsMoving, 600));
		return knife;
	}

	internal static KnifeBetter Knife(Vector3 place)
	{
		var knifeObject = new GameObject("SushiKnife");
		knifeObject.SetActive(false);
		knifeObject.transform.position = place;
		knifeObject.AddComponent<BoxCollider>().size = new Vector3(0.03f, 0.02f, 0.25f);
		knifeObject.AddComponent<MeshRenderer>();
		knifeObject.AddComponent<Rigidbody>();
		knifeObject.AddComponent<MovableBackup>();
		knifeObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.SushiKnife;
		var knife = knifeObject.AddComponent<KnifeBetter>();
		var slicer = Part<BoxCollider>(knifeObject.transform);
		slicer.isTrigger = true;
		slicer.size = new Vector3(0.002f, 0.04f, 0.1f);
		SushiKitchen.Set(knife, "slicer", slicer);
		SushiKitchen.Set(knife, "sphereEnd", knifeObject.AddComponent<SphereCollider>());
		SushiKitchen.Set(knife, "colliders", new List<Collider>());
		SushiKitchen.Set(knife, "normalKnife", knifeObject);
		foreach ((string name, Vector3 position) in new[] { ("planeDefiner1", Vector3.zero), ("planeDefiner2", Vector3.up), ("planeDefiner3", Vector3.forward) })
		{
			Transform definer = new GameObject(name).transform;
			definer.SetParent(knifeObject.transform, false);
			definer.localPosition = position * 0.01f;
			SushiKitchen.Set(knife, name, definer);
		}
		Part<Projector>(knifeObject.transform);
		Activate();
		knifeObject.SetActive(true);
		EngineLoop.Step();
		return knife;
	}

	/// <summary>
	/// Starts the sushi kitchen with what its scene holds for the player's hands: outlines, hints and the control hints panel.
	/// </summary>
	private static void StartKitchen()
	{
		SushiKitchen.Start();
		new GameObject("Outlines").AddComponent<CustomOutlineManager>();
		new GameObject("RepairCompanies").AddComponent<RepairCompanyList>();
		new GameObject("RepairMode").AddComponent<RepairMode>();
		new GameObject("Hintorial").AddComponent<Hintorial>();
		CS.GUI.GUIKitchen.Me.photoMode = Part<CS.GUI.GUIPhotoModeBase>(CS.GUI.GUIKitchen.Me.transform);
		var hints = Part<CS.GUI.GUITutorial>(CS.GUI.GUIKitchen.Me.transform, ("gridObject", new GameObject("Grid", typeof(RectTransform))));
		hints.gameObject.AddComponent<RectTransform>();
		var hint = Part<CS.GUI.GUIInputTutorial>(hints.transform, ("otherIcons", new List<UnityEngine.UI.Image>()),
			("otherCustomIcons", new List<UnityEngine.UI.Image>()), ("otherLabels", new List<UnityEngine.UI.Text>()));
		SushiKitchen.Set(hints, "inputTutorialPrefab", hint);
		CS.GUI.GUIKitchen.Me.tutorial = hints;
		Activate();
	}

	/// <summary>
	/// The fish board of the sushi kitchen with its knife holder, and the cutting window of the kitchen's GUI.
	/// </summary>
	private static FishCuttingBoard FishBoard()
	{
		Transform gui = CS.GUI.GUIKitchen.Me.transform;
		var window = Part<GUISushiCutting>(gui, ("fishCuttingObjects", new List<GameObject>()), ("cutTypeIcon", Part<UnityEngine.UI.Image>(gui)));
		var summary = new CuttingSummary();
		foreach (string label in new[] { "cutCountLabel", "failedCutsLabel", "successfulCutsLabel" })
		{
			SushiKitchen.Set(summary, label, Part<TMPro.TextMeshProUGUI>(gui));
		}
		var ring = new RingAnimation();
		SushiKitchen.Set(ring, "ringImage", Part<UnityEngine.UI.Image>(gui));
		SushiKitchen.Set(ring, "ringTransform", Part<RectTransform>(gui));
		SushiKitchen.Set(window, "summary", summary);
		SushiKitchen.Set(window, "timedInputTutorial", Part<GUITimedInputTutorial>(gui, ("inputTutorial", Part<CS.GUI.GUIStaticInputTutorial>(gui)), ("ringAnimation", ring)));
		SushiKitchen.Set(CS.GUI.GUIKitchen.Me.sushi, "slicingIndicator", window);

		var boardObject = new GameObject("SashimiBoard");
		boardObject.SetActive(false);
		boardObject.transform.position = new Vector3(0f, 1f, 1f);
		boardObject.AddComponent<BoxCollider>().size = new Vector3(0.45f, 0.02f, 0.3f);
		boardObject.AddComponent<Rigidbody>().isKinematic = true;
		boardObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.SashimiBoard;
		boardObject.AddComponent<SushiCutContextSetupHolder>();
		var grid = Part<GridPositionsSpawnPoint>(boardObject.transform, ("xAxisPositionCount", 8), ("zAxisPositionCount", 3),
			("activeAreaBounds", new Bounds(new Vector3(0f, 0.09f, 0f), new Vector3(0.4f, 0.2f, 0.25f))));
		grid.transform.localPosition = new Vector3(0f, 0.01f, 0f);
		SushiKitchen.Set(grid, "whereToMove", new GameObject("WhereTo").transform);
		var contains = Part<BoxCollider>(boardObject.transform);
		contains.isTrigger = true;
		contains.center = new Vector3(0f, 0.05f, 0f);
		contains.size = new Vector3(0.45f, 0.1f, 0.3f);
		contains.gameObject.AddComponent<ContainsTrigger>();
		var board = boardObject.AddComponent<FishCuttingBoard>();
		SushiKitchen.Set(board, "gridPositionsSpawnPoint", grid);
		board.spawnPoints = new List<SpawnPoint> { grid };
		board.builtInTools = new List<Tool>();

		// The holder that the knife is attached to while it cuts: its angle for each cut type, the timing lights and the cut animation.
		var holder = boardObject.AddComponent<SushiCutContextKnifeController>();
		Type angleType = typeof(SushiCutContextKnifeController).GetNestedType("KnifeRotationModeAngle", System.Reflection.BindingFlags.NonPublic);
		var angles = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(angleType));
		foreach ((SushiKnifeRotationMode mode, float angle) in new[] { (SushiKnifeRotationMode.None, 0f), (SushiKnifeRotationMode.Right, -45f), (SushiKnifeRotationMode.Left, 45f) })
		{
			object pair = Activator.CreateInstance(angleType);
			SushiKitchen.Set(pair, "key", mode);
			SushiKitchen.Set(pair, "value", angle);
			angles.Add(pair);
		}
		Transform orientation = new GameObject("KnifeHolder").transform;
		Transform rotation = new GameObject("KnifeAngle").transform;
		rotation.SetParent(orientation);
		var animator = Part<SushiCutContextKnifeAnimator>(rotation, ("correctCutStateName", "CorrectCut"), ("incorrectCutStateName", "IncorrectCut"), ("idleStateName", "Idle"));
		var knifeAnimation = animator.gameObject.AddComponent<Animator>();
		knifeAnimation.runtimeAnimatorController = new RuntimeAnimatorController { defaultState = "Idle" };
		SushiKitchen.Set(animator, "animator", knifeAnimation);
		SushiKitchen.Set(holder, "rotationModeAngles", angles);
		SushiKitchen.Set(holder, "knifeHolderOrientationTransform", orientation);
		SushiKitchen.Set(holder, "knifeHolderRotationModeTransform", rotation);
		SushiKitchen.Set(holder, "knifeAttachTransform", animator.transform);
		SushiKitchen.Set(holder, "correctCutPossibleIndicator", new GameObject("CorrectCutLight"));
		SushiKitchen.Set(holder, "incorrectCutPossibleIndicator", new GameObject("IncorrectCutLight"));
		SushiKitchen.Set(holder, "knifeAnimator", animator);
		Activate();
		boardObject.SetActive(true);
		EngineLoop.Step();
		return board;
	}

	/// <summary>
	/// A shipped salmon fillet, as the fish shelf hands it out, laid on the board by the player.
	/// </summary>
	private static ProductPart FilletOnBoard(FishCuttingBoard board)
	{
		ProductGroup salmon = ProductsManager.Me.GetProductGroup(3010);
		var fillet = UnityEngine.Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, "3010")).GetComponent<ProductPart>();
		MovableBackup.AddBackup(fillet.gameObject);
		fillet.stats = salmon.stats.CloneToPartStats(salmon.id, salmon.type, salmon.stats.quantity);
		EngineLoop.Step();
		PutOnBoard(board, fillet);
		return fillet;
	}

	private static void PutOnBoard(FishCuttingBoard board, ProductPart fillet)
	{
		Assert.True(ActionsManager.Me.Pick(fillet));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)fillet && !fillet.IsMoving, 600));
		board.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => board.parts.Contains(fillet) && !fillet.IsMoving, 600));
	}

	/// <summary>
	/// With the knife in hand the player clicks the board and cuts the fillet on it (turned for slices, or not for strips);
	/// returns the cut that the board reports.
	/// </summary>
	private static (int source, int result, int count) CutOnBoard(FishCuttingBoard board, bool turnedForSlices)
	{
		var cuts = new List<(int source, int result, int count)>();
		SushiCutStrategy.ProductCutDelegate onCut = (source, result, count) => cuts.Add((source, result, count));
		SushiCutStrategy.ProductCut += onCut;
		try
		{
			board.OnLeftClick();
			var holder = board.GetComponent<SushiCutContextKnifeController>();
			Assert.True(EngineLoop.StepUntil(() => CS.GUI.GUIKitchen.Me.sushi.SlicingIndicator.IsActive, 600));
			if (turnedForSlices)
			{
				Press(KeyCode.X);
				Assert.True(EngineLoop.StepUntil(() => holder.CurrentRotationMode == SushiKnifeRotationMode.Right, 600));
				EngineLoop.Step(30);
			}
			Press(KeyCode.F);
			Assert.True(holder.IsRotationSet);
			// Three cuts make the four pieces; each waits for the knife to reach its line.
			Assert.True(EngineLoop.StepUntil(() =>
			{
				if (!holder.KnifeAnimator.IsAnimating && !holder.IsMovingToPosition)
				{
					Press(KeyCode.F);
				}
				return cuts.Count > 0;
			}, 2000));
		}
		finally
		{
			SushiCutStrategy.ProductCut -= onCut;
		}
		return cuts.Single();
	}

	[Theory]
	[InlineData(false, 3012)]
	[InlineData(true, 3011)]
	public void TheKnifeCutsASalmonFilletOnTheFishBoardIntoTheStripsOrTheSlicesThatTheRecipesTake(bool turnedForSlices, int cut)
	{
		using var errors = new LoggedErrors();
		StartKitchen();
		FishCuttingBoard board = FishBoard();
		ProductPart fillet = FilletOnBoard(board);
		KnifeBetter knife = KnifeInHand();

		Assert.Equal((3010, cut, 4), CutOnBoard(board, turnedForSlices));
		Assert.True(EngineLoop.StepUntil(() => fillet == null && board.parts.Count(p => p.ID == cut) == 4, 600));
		Assert.All(board.parts, p => Assert.True(p.GetComponent<SushiSlicedProductState>().IsValid));
		Assert.False(ContextStrategyController.Me.IsCurrentContextMode);
		Assert.Null(knife.transform.parent);
		Assert.Empty(errors.All);
	}

	/// <summary>
	/// The kitchen's rolling mat, with what it holds once a one-filling roll of shipped rice and a salmon strip is rolled on it,
	/// as the mat's roll step leaves it.
	/// </summary>
	private static (RollingMat mat, Maki roll) RolledMat()
	{
		RollingMat mat = UnityEngine.Object.FindObjectOfType<RollingMat>();
		mat.transform.position = new Vector3(1f, 1f, 0f);
		mat.gameObject.AddComponent<MeshRenderer>();
		Transform camera = new GameObject("MatCamera").transform;
		camera.position = mat.transform.position + new Vector3(0f, 0.4f, -0.3f);
		SushiKitchen.Set(mat, "rollingMatContents", new List<RollingMatContent>());
		SushiKitchen.Set(mat, "cameraMovePoint", camera);
		mat.cameraPoint = new GameObject("MatCameraPoint").transform;
		var context = mat.gameObject.AddComponent<ContextObjectData>();
		context.Type = ContextObjectsTypes.RollingMat;
		context.DefaultCameraSettings = camera;
		MakiStandSpawnPoint spawnPoint = mat.MakiSpawnPoint;
		SushiKitchen.Set(spawnPoint, "mat", mat);
		SushiKitchen.Set(spawnPoint, "width", 0.3f);
		spawnPoint.Owner = mat;
		EngineLoop.Step();

		Assert.True(Game.Configurations.Sushi.SushiMaki.TryGetMakiDataByProductCount(1, out var makiData));
		Maki roll = UnityEngine.Object.Instantiate(makiData.MakiPrefab.LoadAsset<GameObject>().GetComponent<Maki>(), spawnPoint.transform, true);
		roll.transform.localPosition = new Vector3(0f, 0.02f, 0f);
		ProductGroup rice = ProductsManager.Me.GetProductGroup(Game.Configurations.Sushi.Rice.SeasonedCookedRinsedRiceId);
		ProductGroup strip = ProductsManager.Me.GetProductGroup(3012);
		var riceData = new SushiProductData(rice.stats.CloneToPartStats(rice.id, rice.type, 40f), true);
		roll.SetRiceData(new List<SushiProductData> { riceData }, 0.9f);
		roll.AddAttachedProduct(new SushiProductData(strip.stats.CloneToPartStats(strip.id, strip.type, 20f), true));
		ProductGroup makiGroup = ProductsManager.Me.GetProductGroup(roll.UniqueId);
		roll.stats = makiGroup.stats.CloneToPartStats(roll.UniqueId, makiGroup.type, 60f);
		roll.SetFillingMaterials();
		spawnPoint.RegisterMovable(roll);
		EngineLoop.Step();
		return (mat, roll);
	}

	/// <summary>
	/// The player takes the knife to the rolled mat and cuts the roll once, a third of the way along it.
	/// </summary>
	private static List<Maki> CutRoll(RollingMat mat, Maki roll)
	{
		KnifeBetter knife = KnifeInHand();
		roll.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => Stand.LockedStand == mat && !mat.locking, 600));
		EngineLoop.Step(120);
		knife.transform.SetPositionAndRotation(roll.transform.position + new Vector3(-0.1f / 3f, 0.1f, 0f), roll.transform.rotation);
		Press(KeyCode.F);
		Assert.True(EngineLoop.StepUntil(() => mat.MakiSpawnPoint.Movables.Count == 2 && !knife.DuringCut, 600));
		return mat.MakiSpawnPoint.Movables.Cast<Maki>().ToList();
	}

	[Fact]
	public void TheKnifeCutsARolledMakiOnTheRollingMatIntoPiecesThatShareItsRiceAndFilling()
	{
		using var errors = new LoggedErrors();
		StartKitchen();
		(RollingMat mat, Maki roll) = RolledMat();

		List<Maki> pieces = CutRoll(mat, roll);

		Assert.True(roll == null);
		Assert.Equal(60f, pieces.Sum(x => x.stats.quantity), 3);
		// The mat keeps the pieces in order along the roll: the one left of the blade is the smaller.
		Assert.True(pieces[0].LocalSpaceBounds.center.x < pieces[1].LocalSpaceBounds.center.x);
		Assert.True(pieces[0].stats.quantity < pieces[1].stats.quantity);
		foreach (Maki piece in pieces)
		{
			float share = piece.stats.quantity / 60f;
			Assert.Equal(3012, piece.AttachedProducts.Single().ProductPartStats.productID);
			Assert.Equal(20f * share, piece.AttachedProducts.Single().Quantity, 3);
			Assert.Equal(40f * share, piece.RiceProducts.Single().Quantity, 3);
			Assert.True(piece.sliceEnabled);
		}

		Input.SetMouseButton(1, true);
		EngineLoop.Step();
		Input.SetMouseButton(1, false);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode && Stand.LockedStand == Player.Me, 600));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ADayEndedWithMakiPiecesOnTheMatIsSavedAndLoadedBackWithThem()
	{
		using var errors = new LoggedErrors();
		StartKitchen();
		(RollingMat mat, Maki roll) = RolledMat();
		List<Maki> pieces = CutRoll(mat, roll);
		float[] quantities = pieces.Select(x => x.stats.quantity).OrderBy(x => x).ToArray();
		Input.SetMouseButton(1, true);
		EngineLoop.Step();
		Input.SetMouseButton(1, false);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode && Stand.LockedStand == Player.Me, 600));
		// The knife made here stands for the scene's own, which no bundle of the game holds: it is put away, not saved.
		IMovable knife = Player.Me.ActiveMovable;
		ActionsManager.Me.Throw(knife);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null, 600));
		UnityEngine.Object.DestroyImmediate(knife.gameObject);
		SushiGameService sushi = Game.CurrentSushiGameService;
		sushi.DayFlow.EndDay();
		Assert.True(EngineLoop.StepUntil(() => CS.GUI.GUIKitchen.Me.sushi.DaySummary.IsActive, 600));
		CS.GUI.GUIKitchen.Me.sushi.DaySummary.CloseWindow();
		Assert.True(EngineLoop.StepUntil(() => !sushi.SushiDayFlow.DuringNextDayCoroutine, 600));
		Assert.Empty(errors.All);

		bool loaded = false;
		GameManager.Me.SaveLoaded += () => loaded = true;
		GameManager.Me.LoadGame(Game.SaveLoadManager.GetLastSave().path, false);
		Assert.True(EngineLoop.StepUntil(() => loaded && GameManager.DuringGame, 2000));

		// The pieces come back as they were cut: their share of the roll, of its rice and of its salmon strip.
		List<Maki> loadedPieces = UnityEngine.Object.FindObjectsOfType<Maki>().OrderBy(x => x.stats.quantity).ToList();
		Assert.Equal(quantities, loadedPieces.Select(x => x.stats.quantity));
		foreach (Maki piece in loadedPieces)
		{
			float share = piece.stats.quantity / 60f;
			Assert.Equal(3030, piece.ID);
			Assert.Equal(20f * share, piece.AttachedProducts.Single(x => x.ProductPartStats.productID == 3012).Quantity, 3);
			Assert.Equal(40f * share, piece.RiceProducts.Single().Quantity, 3);
		}
		Assert.Empty(errors.All);
	}

	[Fact]
	public void EachShopItemIsBoughtOnThePhoneTheRiceAndSalmonFilletGoIntoTheirStashesAtTheDoorTheRestInTheParcelAndTheFilletIsCutOnTheBoard()
	{
		using var errors = new LoggedErrors();
		StartKitchen();
		SushiGameService sushi = Game.CurrentSushiGameService;
		// The tuna supplier comes with the second level, which the player sees in its popup.
		sushi.PlayerStats.AddExp(350);
		Assert.True(EngineLoop.StepUntil(() => CS.GUI.GUIKitchen.Me.sushi.LevelUpPopup.IsActive, 60));
		CS.GUI.GUIKitchen.Me.sushi.LevelUpPopup.CloseWindow();
		Assert.True(EngineLoop.StepUntil(() => !GameManager.Paused, 60));
		Baking.GUI.PhoneUI.PhoneController phone = SushiKitchen.Phone();
		CS.InteractableDoor.InteractableDoorController door = SushiKitchen.Door();
		FishCuttingBoard board = FishBoard();
		// A new game's stashes of rice and salmon fillet hold none.
		SushiLimitedProduct[] stashes = { SushiJob4Tests.Stash(3000, new Vector3(-1f, 0.8f, -1f)), SushiJob4Tests.Stash(3010, new Vector3(1f, 0.8f, -1f)) };
		Assert.All(stashes, x => Assert.True(sushi.LimitedProductManager.TryGetProductCount(x.ID, out int none) && none == 0));
		try
		{
			// The player opens the shop app and, tab by tab, puts one of each listed item in the cart, then buys the cart.
			Assert.True(EngineLoop.StepUntil(() => phone.Apps[0].AllViews.All(x => x.Initialized), 60));
			phone.GetComponentInChildren<Baking.GUI.PhoneUI.MobileAppButton>().button.onClick.Invoke();
			EngineLoop.Step();
			var shop = phone.GetView<Sushi.GUI.Phone.SushiShopApp, Sushi.GUI.Phone.SushiShopAppView>();
			foreach (Sushi.GUI.Phone.GUIShopTabButton tab in shop.GetComponentsInChildren<Sushi.GUI.Phone.GUIShopTabButton>())
			{
				tab.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				var list = shop.GetComponentsInChildren<Sushi.GUI.Phone.GUIShopProductsList>().Single(x => x.GetComponent<Canvas>().enabled);
				foreach (var row in list.GetComponentsInChildren<Sushi.GUI.Phone.GUIShopListItem<Sushi.GUI.Phone.ProductListItemData>>())
				{
					row.InvokeSpecialAction();
				}
			}
			shop.GetComponentsInChildren<UnityEngine.UI.Button>().Single(x => x.name == "Cart").onClick.Invoke();
			var cart = phone.GetView<Sushi.GUI.Phone.SushiShopApp, Sushi.GUI.Phone.SushiCartAppView>();
			float cash = WI.PlayerStats.Me.Cash;
			cart.GetComponentsInChildren<UnityEngine.UI.Button>().Single(x => x.name == "Buy").onClick.Invoke();
			int[] priced = Game.Configurations.Common.Prices.PricesConfigurationData.PriceDataCollection
				.Where(x => x.KitchenIds.Contains(SushiKitchen.KitchenId)).Select(x => x.Id).OrderBy(x => x).ToArray();
			Parcel.ParcelData parcel = Assert.Single(sushi.Parcels.Parcels);
			Assert.Equal(priced, parcel.ItemsInParcel.Select(x => x.PriceData.Id).OrderBy(x => x));
			// The cart pays each item's whole price.
			Assert.Equal(cash - parcel.ItemsInParcel.Sum(x => Mathf.FloorToInt(x.PriceData.Price)), WI.PlayerStats.Me.Cash, 3);

			// The parcel comes to the door; the player takes its box in and unpacks it, one item in hand at a time.
			EngineLoop.FrameTime = 1f;
			Assert.True(EngineLoop.StepUntil(() => door.CurrentAvailableInteraction is SushiDoorParcelInteraction, 60));
			EngineLoop.FrameTime = 1f / 60f;
			PlayerInput.ClickOn(door);
			Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is Parcel.ParcelBox held && !held.IsMoving, 600));
			var box = (Parcel.ParcelBox)Player.Me.ActiveMovable;
			CareerHoverTests.Throw();
			var unpacked = new List<IMovable>();
			while (box != null)
			{
				PlayerInput.ClickOn(box);
				Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable != null && !ActionsManager.Me.SomethingIsMoving, 600));
				unpacked.Add(Player.Me.ActiveMovable);
				CareerHoverTests.Throw();
			}
			// The rice and the fillet went into their stashes' stock at the door: the player takes each from its stash by a click.
			foreach (SushiLimitedProduct stash in stashes)
			{
				Assert.Equal(parcel.ItemsInParcel.Single(x => x.PriceData.Id == stash.ID).Quantity, stash.Count);
				unpacked.Add(SushiJob4Tests.TakeFrom(stash, stash.ID));
				Assert.Equal(0, stash.Count);
				CareerHoverTests.Throw();
			}
			Assert.Equal(priced, unpacked.Select(x => x is ProductPart part ? part.ID : ((InfiniteProduct)x).ID).OrderBy(x => x));

			// The salmon fillet is laid on the board and cut into strips.
			PutOnBoard(board, unpacked.OfType<ProductPart>().Single(x => x.ID == 3010));
			KnifeInHand();
			Assert.Equal((3010, 3012, 4), CutOnBoard(board, false));
			Assert.Empty(errors.All);
		}
		finally
		{
			EngineLoop.FrameTime = 1f / 60f;
		}
	}
}
