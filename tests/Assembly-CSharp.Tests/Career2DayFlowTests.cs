using System.Collections.Generic;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using WI;
using Xunit;

[Collection("Engine")]
public class Career2DayFlowTests
{
	// The clock is ticked as the kitchen ticks it, a quarter of a real second at a time.
	private static void Run(StandardTimeManager time, float realSeconds)
	{
		for (float t = 0f; t < realSeconds; t += 0.25f)
		{
			time.UpdateDayTime(0.25f);
		}
	}

	[Fact]
	public void ADayRunsFromPreparationThroughServingAndCleaningToItsEnd()
	{
		using var errors = new LoggedErrors();
		Career2Kitchen.Start();
		Game.Services.SwitchCurrentService<ClassicGameService>();
		ClassicGameService career = Game.CurrentClassicGameService;
		// The clock and the day flow are put in place as the career service's start does; its
		// recipe menu needs the menu's GUI, which the engine scenes would give, and stays out.
		StandardTimeManager time = career.StandardTime;
		time.Initialize(null);
		((DayFlowManager)career.DayFlow).Initialize(null);
		bool started = false;
		career.DayFlow.DayStarted += () => started = true;

		career.DayFlow.PrepareDay();
		Assert.Equal(DayTimeType.Preparation, time.currentDayTime);
		career.DayFlow.StartDay();
		Assert.True(EngineLoop.StepUntil(() => started, 600));
		Assert.True(time.timeRunning);
		Assert.Equal(8, time.Hour);

		// At fame level 0 the two hours of preparation pass in one real minute, the eight hours of
		// serving in eight, and the two of cleaning in one; at eight in the evening the day ends.
		Run(time, 61f);
		Assert.Equal(10, time.Hour);
		Assert.Equal(DayTimeType.Serve, time.currentDayTime);
		Run(time, 8f * 60f);
		Assert.Equal(DayTimeType.Clean, time.currentDayTime);
		Assert.Equal(18, time.Hour);

		Run(time, 61f);
		Assert.False(time.timeRunning);
		Assert.True(career.DayFlow.DuringNextDayCoroutine);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ADayWithCutPartsLeftInTheKitchenEndsIntoItsSummaryAndTheNextDay()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		ProductPart tomato = Career2CheckoutTests.Part(1, new Vector3(1f, 0f, 1f));
		EngineLoop.Step(2);
		List<ProductPart> halves = tomato.KnifeCut(tomato.Sliceable.GetPlaneInLocalSpace(tomato.transform.position, Vector3.right));
		StandardTimeManager time = Game.CurrentClassicGameService.StandardTime;
		int day = PlayerStats.Me.DayNum;

		// The clock runs out at eight in the evening; the day's summary comes up and is accepted.
		Run(time, 10f * 60f + 2f);
		Assert.True(EngineLoop.StepUntil(() => GUIKitchen.Me.daySummary.IsActive, 1200));
		Input.SetKey(KeyCode.E, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.E, false);
		// With the shipped recipes the menu of the day is offered, after the contest that the day's end may have
		// drawn; the player declines both.
		Assert.True(EngineLoop.StepUntil(() => GUIKitchen.Me.BasicCustomMenu.IsActive, 1200));
		if (GUIKitchen.Me.BasicCustomMenu.IsContestScheduled)
		{
			PizzaWorld.Get<Button>(GUIKitchen.Me.BasicCustomMenu, "rejectContestButton").onClick.Invoke();
		}
		PizzaWorld.Get<Button>(GUIKitchen.Me.BasicCustomMenu, "rejectBuildingMenuButton").onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => !Game.CurrentClassicGameService.DayFlow.DuringNextDayCoroutine, 1200));
		Assert.Empty(errors.All);
		// The day end's last message names the new day, counted from one.
		string dayEnd = PizzaWorld.Get<AutoLocalizedText>(GUIKitchen.Me.dayend, "dayText").text;
		Assert.DoesNotContain("DAYEND", dayEnd);
		Assert.Contains((day + 2).ToString(), dayEnd);

		Assert.False(GUIKitchen.Me.daySummary.IsActive);
		Assert.Equal(day + 1, PlayerStats.Me.DayNum);
		Assert.True(time.timeRunning);
		Assert.Equal(8, time.Hour);
		Assert.All(halves, part => Assert.True(part != null));
	}
}
