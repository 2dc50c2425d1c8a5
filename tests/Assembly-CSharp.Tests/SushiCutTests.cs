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
	/// The kitchen's sushi knife, as the scene holds it, in the player's hand.
	/// </summary>
	private static KnifeBetter KnifeInHand()
	{
		var knifeObject = new GameObject("SushiKnife");
		knifeObject.SetActive(false);
		knifeObject.AddComponent<BoxCollider>().size = new Vector3(0.25f, 0.02f, 0.03f);
		knifeObject.AddComponent<Rigidbody>();
		knifeObject.AddComponent<ContextObjectData>().Type = ContextObjectsTypes.SushiKnife;
		var knife = knifeObject.AddComponent<KnifeBetter>();
		SushiKitchen.Set(knife, "sphereEnd", knifeObject.AddComponent<SphereCollider>());
		knifeObject.SetActive(true);
		EngineLoop.Step();
		Assert.True(ActionsManager.Me.Pick(knife));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)knife && !knife.IsMoving, 600));
		return knife;
	}

	/// <summary>
	/// The fish board of the sushi kitchen with its knife holder, and the cutting window of the kitchen's GUI.
	/// </summary>
	private static FishCuttingBoard FishBoard()
	{
		// What the kitchen scene holds for the player's hands: outlines, hints and the control hints panel.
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
		fillet.stats = salmon.stats.CloneToPartStats(salmon.id, salmon.type, salmon.stats.quantity);
		EngineLoop.Step();
		Assert.True(ActionsManager.Me.Pick(fillet));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)fillet && !fillet.IsMoving, 600));
		board.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => board.parts.Contains(fillet) && !fillet.IsMoving, 600));
		return fillet;
	}

	[Theory]
	[InlineData(false, 3012)]
	[InlineData(true, 3011)]
	public void TheKnifeCutsASalmonFilletOnTheFishBoardIntoTheStripsOrTheSlicesThatTheRecipesTake(bool turnedForSlices, int cut)
	{
		SushiKitchen.Start();
		FishCuttingBoard board = FishBoard();
		ProductPart fillet = FilletOnBoard(board);
		KnifeBetter knife = KnifeInHand();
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

		Assert.Equal((3010, cut, 4), cuts.Single());
		Assert.True(EngineLoop.StepUntil(() => fillet == null && board.parts.Count(p => p.ID == cut) == 4, 600));
		Assert.All(board.parts, p => Assert.True(p.GetComponent<SushiSlicedProductState>().IsValid));
		Assert.False(ContextStrategyController.Me.IsCurrentContextMode);
		Assert.Null(knife.transform.parent);
	}
}
