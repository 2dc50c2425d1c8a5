using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CS.CookingSchool;
using CS.GUI;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SchoolLessonTests
{
	private static GameObject Child(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}

	// A lesson as the kitchen scene holds it: one task a step, each waiting for its flag.
	private static CookSchoolClass Lesson(int id, params GameObject[] flags)
	{
		var root = new GameObject("lesson " + id);
		root.SetActive(false);
		foreach (var flag in flags)
		{
			var task = Child(root, "task " + flag.name);
			var condition = Child(task, "condition").AddComponent<CSTFCGameObjectsActive>();
			CareerScene.Set(condition, "objectsToBeActive", new[] { flag });
			CareerScene.Set(condition, "objectsToBeInactive", new GameObject[0]);
			CareerScene.Set(condition, "textIds", new string[0]);
			task.AddComponent<CookSchoolTask>();
		}
		var lesson = root.AddComponent<CookSchoolClass>();
		lesson.id = id;
		return lesson;
	}

	[Fact]
	public void ALessonStartedFromTheSchoolMenuLoadsTheKitchenRunsItsTasksAndReachesItsEnd()
	{
		var cut = new GameObject("onion cut");
		var served = new GameObject("dish served");
		using var errors = new LoggedErrors();
		SpecialModeScene.Start(() =>
		{
			cut.SetActive(false);
			served.SetActive(false);
			var school = SpecialModeScene.Add<CookSchoolManager>("Cook school");
			CareerScene.Set(school, "classes", new[] { Lesson(1, cut, served), Lesson(2, served) });
		});

		CookSchoolManager.StartLesson(1);
		Assert.True(EngineLoop.StepUntil(() => CookSchoolManager.Active, 600));
		Assert.Equal(GameState.CookingSchool, GameManager.Me.GameState);
		CookSchoolClass lesson = CookSchoolManager.Me.CurrentClass;
		Assert.Equal(1, lesson.id);
		Assert.Equal("task onion cut", lesson.CurrentTask.name);

		cut.SetActive(true);
		EngineLoop.Step(30);
		Assert.Equal("task dish served", lesson.CurrentTask.name);
		served.SetActive(true);
		Assert.True(EngineLoop.StepUntil(() => lesson.Finished, 60));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheSchoolMenuShowsEachLessonsCardWithItsTitleAndDescription()
	{
		using var errors = new LoggedErrors();
		SpecialModeScene.Start();
		SpecialModeScene.Add<UnityEngine.EventSystems.EventSystem>("Event system");
		// The menu's school window with its card prefab (kept outside the live scene) and the icons of lessons 1 and 2.
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		var card = (GUICookSchoolElement)CareerScene.Widget(typeof(GUICookSchoolElement), "Card", prefabs.transform);
		var icons = new IdSpriteDictionary();
		CareerScene.Set(icons, "list", new List<IdSprite> { new IdSprite { Id = 1 }, new IdSprite { Id = 2 } });
		icons.OnAfterDeserialize();
		var content = SpecialModeScene.Add<RectTransform>("Lessons");
		var school = CareerScene.Make<GUICookSchool>("Cook school", ("elementPrefab", card), ("contentParent", content), ("classesIcons", icons));

		school.Show(() => { }, null);
		EngineLoop.Step(2);

		GUICookSchoolElement[] cards = content.GetComponentsInChildren<GUICookSchoolElement>();
		Assert.Equal(new[] { 1, 2 }, cards.Select(c => c.LessonID));
		foreach (GUICookSchoolElement shown in cards)
		{
			foreach (string text in new[] { "title", "description" })
			{
				Assert.DoesNotContain("cookschool_", SpecialModeScene.Get<AutoLocalizedText>(shown, text).text);
				Assert.NotEmpty(SpecialModeScene.Get<AutoLocalizedText>(shown, text).text);
			}
		}
		Assert.Empty(errors.All);
	}
}
