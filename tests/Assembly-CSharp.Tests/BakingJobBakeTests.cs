/*
 * Follows a sponge cake in the round form 2100 through a real oven, from raw to baked and on to
 * overbaked. The cake's bake state comes only from the oven's heat over stepped frames. At
 * one-second frames, each wait is capped at one game hour.
 */
using System;
using System.Collections.Generic;
using BC.GamingPlatforms;
using Baking;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJobBakeTests : IDisposable
{
	public void Dispose()
	{
		EngineLoop.FrameTime = 1f / 60f;
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void SpongeBatterInTheShippedRoundFormBakesInTheHotOvenOverFramesFromRawToBakedToBurnt()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		BakingOvenController oven = BakingKitchen.Oven();
		BakingFormDoughSlot form = BakingKitchen.Form(2100);
		// Moves the oven away from the form, so the form is inside the chamber only once it is
		// placed there.
		oven.transform.position = new Vector3(5f, 1f, 0f);

		form.AddIngredients(new Dictionary<int, float> { { 2002, 400f }, { 2003, 200f }, { 2000, 200f }, { 2005, 200f } });
		Cake cake = form.CurrentCake;
		Assert.StartsWith("Round cake", cake.name);
		// The four ingredients make 400 + 200 + 200 + 200 = 1000 ml of batter.
		Assert.Equal(1000f, cake.MillilitersVolume, 1);
		Assert.Equal(new List<int> { 1 }, cake.GetCakeDoughLayersIDs());
		Assert.Equal(new CakeBakeState(InternalBakeState.Underbaked, OuterBakeState.Underbaked), cake.BakeState);

		// The form goes into the oven's chamber; the engine's physics tells its heat sensor.
		((Component)form.OwnerContainerBakingForm).transform.position = oven.transform.position;
		// A minute with the oven switched off must leave it at 0 and the cake unbaked.
		EngineLoop.Step(60);
		Assert.Equal(0f, oven.Temperature);
		Assert.False(cake.IsBaked());

		// Switching the temperature knob on and starting a 3600-second timer brings the oven to
		// 180 straight away.
		oven.TemperatureInteractable.SwitchComponent.ChangeMode(true);
		oven.TimerInteractable.ResetCounting(3600f);
		Assert.Equal(180f, oven.Temperature);
		EngineLoop.FrameTime = 1f;
		Assert.True(EngineLoop.StepUntil(() => cake.IsBaked(), 3600));
		Assert.Equal(new CakeBakeState(InternalBakeState.Baked, OuterBakeState.Baked), cake.BakeState);
		// Taking the cake out at the first baked frame scores 90 to 100.
		Assert.InRange(cake.Score, 90f, 100f);

		// Leaving the cake in longer overbakes its outside, and its score drops below 100.
		Assert.True(EngineLoop.StepUntil(() => cake.BakeState.OuterState == OuterBakeState.Overbaked, 3600));
		Assert.True(cake.Score < 100f);
		Assert.Empty(errors.All);
	}
}
