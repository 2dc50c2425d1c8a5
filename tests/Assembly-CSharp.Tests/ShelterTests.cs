using Shelter;
using Shelter.EnvironmentScene;
using Shelter.Lore;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShelterTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void LoreEntriesUnlockInConfiguredOrderUntilNoneAreLeft()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		Assert.True(shelter.Lore.TryGetLocationById(1, out LocationLore lore));

		Assert.True(lore.IsUnlocked);
		Assert.False(shelter.Lore.IsLocationUnlocked(2));
		Assert.True(lore.UnlockNextEntry());
		Assert.True(lore.UnlockNextEntry());
		Assert.False(lore.UnlockNextEntry());
		Assert.Equal(new[] { "shelter_lore_location_1_entry_1", "shelter_lore_location_1_entry_2" }, shelter.Lore.GetUnlockedLocationLoreEntries(1));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AnAreasWorldBoundsAreItsAuthoredBoundsScaledByItsTransform()
	{
		using var errors = new LoggedErrors();
		ShelterKitchen.Start();
		// The kitchen's indoors area is authored 10 by 5 by 10 around its unscaled root at the origin.
		EnvironmentSceneBounds indoors = Object.FindObjectOfType<EnvironmentSceneBounds>();
		Assert.Equal(new Vector3(10f, 5f, 10f), indoors.Bounds.size);
		// A step past its wall is outside it.
		Assert.False(indoors.Bounds.Contains(new Vector3(5.3f, 0f, 0f)));

		indoors.transform.localScale = new Vector3(2f, 1f, 2f);
		Assert.Equal(new Vector3(20f, 5f, 20f), indoors.Bounds.size);
		Assert.True(indoors.Bounds.Contains(new Vector3(9.7f, 0f, 0f)));
		Assert.Empty(errors.All);
	}
}
