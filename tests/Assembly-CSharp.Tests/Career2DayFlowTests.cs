using UnityEngine;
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
	}
}
