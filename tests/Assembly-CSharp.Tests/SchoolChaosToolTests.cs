using CS.ChaosTool;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SchoolChaosToolTests
{
	// Program.Main waits for GameInitializer.Initialized, which stays true from an earlier start in
	// this process; it is cleared so the start runs to its end again.
	private static void StartGame()
	{
		EngineLoop.Reset();
		typeof(Initialization.GameInitializer).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
		Assert.Equal(0, Program.Main());
	}

	[Fact]
	public void GravityShotLiftsAMovableWithoutGravityAndASecondShotGivesItBack()
	{
		using var errors = new LoggedErrors();
		StartGame();
		var cup = new GameObject("cup");
		var body = cup.AddComponent<Rigidbody>();
		body.mass = 2f;
		body.useGravity = true;
		var movable = cup.AddComponent<DummyMovable>();
		var mode = new GameObject("gravity gun").AddComponent<ChaosToolGravityMode>();

		mode.HandleOnTargetReached(movable);
		Assert.Equal(1f, body.velocity.y, 3);
		EngineLoop.Step(2);
		Assert.NotNull(cup.GetComponent<MovableGravityDisabler>());
		Assert.False(body.useGravity);

		mode.HandleOnTargetReached(movable);
		EngineLoop.Step(2);
		Assert.Null(cup.GetComponent<MovableGravityDisabler>());
		Assert.True(body.useGravity);
		Assert.Equal(1f, body.velocity.y, 3);
		Assert.Empty(errors.All);
	}
}
