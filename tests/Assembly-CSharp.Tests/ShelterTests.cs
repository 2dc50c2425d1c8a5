using Shelter;
using Shelter.Lore;
using UnityEngine;
using Xunit;

public class ShelterTests
{
	[Fact]
	public void LoreEntriesUnlockInConfiguredOrderUntilNoneAreLeft()
	{
		var config = JsonUtility.FromJson<LocationLoreConfigurationData>("{\"id\":3,\"isUnlockedAtStart\":true,\"loreEntries\":[\"bunker\",\"radio\"]}");
		var lore = new LocationLore(config);

		Assert.True(lore.IsUnlocked);
		Assert.True(lore.UnlockNextEntry());
		Assert.True(lore.UnlockNextEntry());
		Assert.False(lore.UnlockNextEntry());
		Assert.Equal(new[] { "bunker", "radio" }, lore.UnlockedEntries);
	}
}
