using System.Reflection;
using CS.Timer;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SchoolTimerTests
{
	// Program.Main waits for GameInitializer.Initialized, which stays true from an earlier start in
	// this process; it is cleared so the start runs to its end again.
	private static void StartGame()
	{
		EngineLoop.Reset();
		typeof(Initialization.GameInitializer).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
		Assert.Equal(0, Program.Main());
	}

	private static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	private static TimerComponent MakeTimer(int id, out Transform knob)
	{
		var go = new GameObject("timer " + id);
		go.SetActive(false);
		var knobGo = new GameObject("knob");
		knobGo.transform.SetParent(go.transform);
		var rotable = knobGo.AddComponent<SimpleRotableByInput>();
		SetField(rotable, "_rotationAxis", RotationAxis.Y);
		SetField(rotable, "rotationAngleByInput", AnimationCurve.Linear(0f, 0f, 60f, 180f));
		var timer = go.AddComponent<TimerComponent>();
		SetField(timer, "objectToRotateOnCounting", knobGo.transform);
		SetField(timer, "_id", id);
		SetField(timer, "maximumValue", 60f);
		go.SetActive(true);
		knob = knobGo.transform;
		return timer;
	}

	[Fact]
	public void RunningTimerCountsDownTurnsItsKnobAndEndsOnceAtZero()
	{
		using var errors = new LoggedErrors();
		StartGame();
		var timer = MakeTimer(1, out Transform knob);
		int ends = 0;
		timer.OnEnd += () => ends++;

		timer.ResetCounting(30f);
		Assert.True(timer.IsCountingDown);
		Assert.Equal(90f, knob.localEulerAngles.y, 2);

		timer.ResetCounting(1f);
		EngineLoop.Step(30);
		Assert.InRange(timer.RemainingTime, 0.45f, 0.55f);
		Assert.Equal(0, ends);
		Assert.InRange(knob.localEulerAngles.y, 1.3f, 1.7f);

		EngineLoop.Step(40);
		Assert.Equal(0f, timer.RemainingTime);
		Assert.False(timer.IsCountingDown);
		Assert.Equal(1, ends);
		Assert.Equal(0f, knob.localEulerAngles.y, 2);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void LoadingRestartsOnlyTheRunningTimerWithTheSavedId()
	{
		using var errors = new LoggedErrors();
		StartGame();
		var running = MakeTimer(7, out _);
		var stopped = MakeTimer(8, out _);
		running.ResetCounting(30f);
		ISavePack runningSave = running.SaveYourself();
		ISavePack stoppedSave = stopped.SaveYourself();

		running.ResetCounting(0f);
		stopped.ResetCounting(12f);
		runningSave.AfterLoad();
		stoppedSave.AfterLoad();

		Assert.True(running.IsCountingDown);
		Assert.Equal(30f, running.RemainingTime);
		Assert.True(stopped.IsCountingDown);
		Assert.Equal(12f, stopped.RemainingTime);
		Assert.Empty(errors.All);
	}
}
