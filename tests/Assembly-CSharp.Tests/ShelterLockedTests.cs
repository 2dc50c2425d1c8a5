/*
 * With no DLC owned after the platform reset, startup initializes only the common configuration.
 * The shelter kitchen entry is still listed, but the Shelter configuration stays uninitialized,
 * the shelter product groups bundle is not loaded and no product with id 4001 is added.
 */
using BC.GamingPlatforms;
using Xunit;

[Collection("Engine")]
public class ShelterLockedTests
{
	[Fact]
	public void WithoutTheDlcTheShelterConfigurationStaysUninitializedAndItsProductsUnloaded()
	{
		GamingPlatformManager.Reset();
		UnityEngine.EngineLoop.Reset();
		using var errors = new LoggedErrors();
		Assert.Equal(0, Program.Main());
		Assert.True(UnityEngine.EngineLoop.StepUntil(() => Game.Configurations.Initialized, Program.MaxFrames));

		Assert.True(Game.Configurations.Common.Initialized);
		Assert.False(Game.Configurations.Shelter.Initialized);
		Assert.NotNull(Game.Configurations.Common.Kitchens.GetKitchenData("ShelterKitchen"));
		Assert.False(Game.AssetBundles.IsAssetBundleLoaded("shelter_productgroups"));
		Assert.DoesNotContain(Game.Configurations.Common.Products.AllProducts, p => p.id == 4001);
		Assert.Empty(errors.All);
	}
}
