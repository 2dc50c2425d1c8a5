using Shelter;
using Shelter.Lore;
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
}
