using System.Linq;
using Configuration;
using Shelter;
using Shelter.Mutants;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShelterJobWeaponTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void ARifleShotOfTheShippedDamageKillsASpawnedRatAndItsMeatIsCollected()
	{
		ShelterService shelter = ShelterKitchen.Start();
		ShelterMutantSpawnersManager spawners = ShelterMutantSpawnersManager.Me;
		MutantSpawnPoint point = Object.FindObjectsOfType<MutantSpawnPoint>().First(p => !p.forFlyingMutants);
		ShelterWeaponsConfigurationNode.WeaponDataCell rifle = Game.Configurations.Shelter.Weapons.WeaponsDataCells.Single(w => w.Type == WeaponManager.WeaponType.Rifle);
		shelter.LimitedProductManager.TryGetProductCount(4004, out int meat);

		Mutant rat = spawners.SpawnMutant(point, MutantType.MutatedRat);
		EngineLoop.Step();
		Assert.True(rat.IsAlive);
		rat.GetComponent<MutantShootableComponent>().GetShot(new RaycastHit(), rifle.DamageData.withoutUpgrade);

		Assert.False(rat.IsAlive);
		Assert.True(shelter.LimitedProductManager.TryGetProductCount(4004, out int collected));
		Assert.Equal(meat + 1, collected);
	}

	[Fact]
	public void LoadingAmmoIntoTheRifleTakesItFromStockAndBothCountsSurviveASave()
	{
		ShelterService shelter = ShelterKitchen.Start();
		WeaponManager weapons = shelter.WeaponManager;

		weapons.AddAvailableAmmo(WeaponManager.WeaponType.Rifle, 10);
		weapons.AddHeldAmmo(WeaponManager.WeaponType.Rifle, 6);
		weapons.AddHeldAmmo(WeaponManager.WeaponType.Rifle, -2);

		Assert.Equal(4, weapons.CurrentHeldAmmo(WeaponManager.WeaponType.Rifle));
		Assert.Equal(4, weapons.CurrentAvailableAmmo(WeaponManager.WeaponType.Rifle));

		var save = (WeaponManagerSave)weapons.SaveYourself();
		weapons.AddAvailableAmmo(WeaponManager.WeaponType.Rifle, 30);
		save.AfterLoad();

		Assert.Equal(4, weapons.CurrentHeldAmmo(WeaponManager.WeaponType.Rifle));
		Assert.Equal(4, weapons.CurrentAvailableAmmo(WeaponManager.WeaponType.Rifle));
		Assert.Equal(0, weapons.CurrentHeldAmmo(WeaponManager.WeaponType.None));
	}
}
