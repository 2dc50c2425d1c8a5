/*
 * ChristmasDinnerTimeModule loads its countdown from ChristmasDinnerManager.ChristmasDinnerData
 * and raises TimeReachedZero exactly once when the countdown ends.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SpecialChristmasDinnerTests
{
	[Fact]
	public void DinnerClockCountsDownTheConfiguredMinutesAndRingsOnceAtZero()
	{
		EngineLoop.Reset();
		using var errors = new LoggedErrors();
		Assert.Equal(0, Program.Main());
		ChristmasDinnerManager.ChristmasDinnerData = new ChristmasDinnerData(0.05f, 2, false, false);
		var clock = new GameObject("DinnerClock").AddComponent<ChristmasDinnerTimeModule>();
		int rings = 0;
		clock.TimeReachedZero += () => rings++;

		clock.SetDefaultData();
		// 0.05 minutes is 3 seconds. After 60 engine steps (one second at the 60 steps per second
		// these tests assume), the clock should read 2 seconds.
		Assert.Equal(3f, clock.CurrentTimeInSeconds, 3);
		clock.Initialize();
		EngineLoop.Step(60);
		Assert.True(clock.TimerStarted);
		Assert.Equal(2f, clock.CurrentTimeInSeconds, 1);
		Assert.Equal(0, rings);

		Assert.True(EngineLoop.StepUntil(() => rings > 0, 180));
		EngineLoop.Step(30);
		// The 30 extra steps after the first ring show that the event does not fire again and the
		// time holds at zero.
		Assert.Equal(1, rings);
		Assert.Equal(0f, clock.CurrentTimeInSeconds);
		Assert.Empty(errors.All);
	}
}
