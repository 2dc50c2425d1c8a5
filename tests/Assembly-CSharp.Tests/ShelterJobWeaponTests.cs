using Shelter;
using Xunit;

[Collection("Engine")]
public class ShelterJobWeaponTests
{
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
