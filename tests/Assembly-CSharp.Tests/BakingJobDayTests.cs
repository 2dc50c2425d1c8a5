using System;
using BC.GamingPlatforms;
using Baking;
using Xunit;

[Collection("Engine")]
public class BakingJobDayTests : IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void TheDayOpensWithItsHashtags()
	{
		BakingService baking = BakingKitchen.Enter();
		System.IO.File.WriteAllLines("/tmp/p22/log.txt", BakingKitchen.Errors);
		Assert.Empty(BakingKitchen.Errors);
	}
}
