/*
 * Drives cooking-school lessons and tasks on objects built in code: a CookSchoolClass steps
 * through its child CookSchoolTask objects, each done when its condition components hold, with
 * setup components applied at Begin and finale elements at Finale. Hierarchies are built inactive
 * and their private fields filled through reflection before use, and EngineLoop.Step advances
 * frames so a running lesson can poll its current task. Lesson tests start the game and add a
 * GUIKitchen with an Intercom first; the frying test borrows the career test helpers for a flame,
 * a pan and product parts.
 */
using System.Reflection;
using CS.CookingSchool;
using CS.GUI;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SchoolCookingTests
{
	// Program.Main waits for GameInitializer.Initialized, which stays true from an earlier start in
	// this process; it is cleared so the start runs to its end again.
	private static void StartGame()
	{
		EngineLoop.Reset();
		typeof(Initialization.GameInitializer).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
		Assert.Equal(0, Program.Main());
	}

	/// <summary>
	/// Counts Apply calls; AtFinale is true, so the task test can see it applied at Finale and not
	/// at Begin.
	/// </summary>
	private class FinaleRecorder : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
	{
		public int Applied;

		public bool AtFinale => true;

		public void Apply()
		{
			Applied++;
		}
	}

	/// <summary>
	/// Writes a field of any visibility on the object's own type; a misspelled name makes GetField
	/// return null and the call throw.
	/// </summary>
	private static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	private static GameObject Child(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}

	/// <summary>
	/// The condition holds once flag is active, with nothing required inactive and no text IDs.
	/// </summary>
	private static void WaitFor(GameObject parent, GameObject flag)
	{
		var condition = Child(parent, "condition").AddComponent<CSTFCGameObjectsActive>();
		SetField(condition, "objectsToBeActive", new[] { flag });
		SetField(condition, "objectsToBeInactive", new GameObject[0]);
		SetField(condition, "textIds", new string[0]);
	}


	/// <summary>
	/// One task per flag in array order, named "task " plus the flag's name, all under an inactive
	/// root so nothing wakes before CookSchoolClass is added.
	/// </summary>
	private static CookSchoolClass MakeLesson(GameObject[] flags)
	{
		var root = new GameObject("lesson");
		root.SetActive(false);
		foreach (var flag in flags)
		{
			var task = Child(root, "task " + flag.name);
			WaitFor(task, flag);
			task.AddComponent<CookSchoolTask>();
		}
		return root.AddComponent<CookSchoolClass>();
	}

	private static void MakeIntercom()
	{
		var kitchen = new GameObject("gui kitchen");
		var gui = kitchen.AddComponent<GUIKitchen>();
		// Disabled so its Update does not run; the lesson tests only need the intercom to be in
		// place.
		gui.enabled = false;
		gui.intercom = kitchen.AddComponent<Intercom>();
	}

	[Fact]
	public void TaskAppliesItsSetupAtBeginItsFinaleAtTheEndAndStaysDoneOnceItsConditionsHold()
	{
		EngineLoop.Reset();
		var door = new GameObject("door");
		door.SetActive(false);
		var lamp = new GameObject("lamp");

		var root = new GameObject("task");
		root.SetActive(false);
		var setup = Child(root, "setup").AddComponent<CSTSSetGameObjectsActive>();
		setup.gameObjectsToEnable = new[] { door };
		setup.gameObjectsToDisable = new[] { lamp };
		var condition = Child(root, "condition").AddComponent<CSTFCGameObjectsActive>();
		SetField(condition, "objectsToBeActive", new[] { door });
		SetField(condition, "objectsToBeInactive", new[] { lamp });
		SetField(condition, "textIds", new string[0]);
		var finale = Child(root, "finale").AddComponent<FinaleRecorder>();
		var task = root.AddComponent<CookSchoolTask>();

		// Init alone leaves the task unfinished; Begin applies the setup (door on, lamp off),
		// which meets the condition at once without touching the finale element.
		task.Init();
		Assert.False(task.IsFinished());

		task.Begin();
		Assert.True(door.activeSelf);
		Assert.False(lamp.activeSelf);
		Assert.Equal(0, finale.Applied);
		Assert.True(task.IsFinished());

		// Turning the door off again keeps IsFinished true: once met, the condition stays met.
		door.SetActive(false);
		Assert.True(task.IsFinished());
		task.Finale();
		Assert.Equal(1, finale.Applied);
	}

	[Fact]
	public void LessonMovesFromTaskToTaskAsEachIsDoneAndReportsItsEnd()
	{
		using var errors = new LoggedErrors();
		StartGame();
		MakeIntercom();
		var first = new GameObject("first");
		first.SetActive(false);
		var second = new GameObject("second");
		second.SetActive(false);
		var lesson = MakeLesson(new[] { first, second });
		CookSchoolClass finished = null;
		lesson.OnFinished = c => finished = c;

		// Each Step(30) gives the lesson frames to poll; activating a flag moves it to the next
		// task, and after the last it sets Finished, calls OnFinished with itself and clears
		// CurrentTask.
		lesson.Begin();
		EngineLoop.Step(30);
		Assert.Equal(0, lesson.CurrentTaskIndex);
		Assert.Equal("task first", lesson.CurrentTask.name);

		first.SetActive(true);
		EngineLoop.Step(30);
		Assert.Equal(1, lesson.CurrentTaskIndex);
		Assert.Equal("task second", lesson.CurrentTask.name);
		Assert.False(lesson.Finished);
		Assert.Null(finished);

		second.SetActive(true);
		EngineLoop.Step(30);
		Assert.True(lesson.Finished);
		Assert.Same(lesson, finished);
		// Compared with == rather than Assert.Null so Unity's overloaded equality also treats a
		// destroyed object as null.
		Assert.True(lesson.CurrentTask == null);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void LessonAskedToStartPastItsLastTaskStartsOverFromTheFirst()
	{
		StartGame();
		MakeIntercom();
		var first = new GameObject("first");
		first.SetActive(false);
		var second = new GameObject("second");
		second.SetActive(false);
		var lesson = MakeLesson(new[] { first, second });

		// Index 5 is past the two tasks, so the lesson begins at the first task and is not
		// finished.
		lesson.Begin(5);
		Assert.Equal("task first", lesson.CurrentTask.name);
		Assert.False(lesson.Finished);

		first.SetActive(true);
		EngineLoop.Step(30);
		Assert.Equal("task second", lesson.CurrentTask.name);
		Assert.False(lesson.Finished);
	}

	[Fact]
	public void TaskWaitingForEveryPartFriedEndsOnceTheLastPartIsFried()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// A flame at a constant heat of 2000 under the pan; the two parts of product 3 start 2
		// units to either side.
		CareerStoveAndFireTests.Flame(Vector3.zero, 0.05f).constHeat = 2000f;
		Container pan = Career2CheckoutTests.Utensil(101, new Vector3(0f, 0.06f, 0f));
		ProductPart first = Career2CheckoutTests.Part(3, new Vector3(2f, 0f, 0f));
		ProductPart second = Career2CheckoutTests.Part(3, new Vector3(-2f, 0f, 0f));

		var root = new GameObject("task");
		root.SetActive(false);
		var condition = Child(root, "condition").AddComponent<CSTFCProductPartsWithThermalGoodness>();
		condition.productId = 3;
		condition.goodnessType = GoodnesType.ThermalFrying;
		condition.thermalGoodness = 50f;
		// All with productId 3 needs every part of that product above 50 frying goodness, so the
		// first part frying alone does not finish the task.
		condition.howManyProductsCondition = RangeCondition.All;
		condition.createQuests = false;
		var task = root.AddComponent<CookSchoolTask>();
		task.Begin();

		// The first chicken breast fries while the second still lies raw.
		Career2CheckoutTests.Put(pan, first);
		Assert.True(EngineLoop.StepUntil(() => first.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying) > 50f, 2000));
		Assert.False(task.IsFinished());

		Career2CheckoutTests.Put(pan, second);
		Assert.True(EngineLoop.StepUntil(() => task.IsFinished(), 2000));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TimeConditionPassesOnlyOnceItsTimeHasRunFromTheFirstCheck()
	{
		EngineLoop.Reset();
		// timeToTrue is 0.5; the 60 frames stepped before the first Check do not count, 20 more
		// are not enough and a further 15 are.
		var condition = new GameObject("wait").AddComponent<CSTFCTime>();
		condition.timeToTrue = 0.5f;
		EngineLoop.Step(60);

		Assert.False(condition.Check());
		EngineLoop.Step(20);
		Assert.False(condition.Check());
		EngineLoop.Step(15);
		Assert.True(condition.Check());
	}
}
