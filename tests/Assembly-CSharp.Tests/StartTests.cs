using Initialization;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class StartTests
{
	[Fact]
	public void TheStartInitializesTheGame()
	{
		EngineLoop.Reset();

		using var errors = new LoggedErrors();
		Assert.Equal(0, Program.Main());
		Assert.True(GameInitializer.Initialized);
		Assert.NotNull(Game.Configurations);
		Assert.NotNull(Game.KitchenServices);
		Assert.Empty(errors.All);
	}
}
