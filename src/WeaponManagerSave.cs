/*
 * Save pack for weapon ammo. Set records two per-weapon-type ammo lists from the weapon manager,
 * and AfterLoad hands them back to the current game's weapon manager. It carries no binary
 * payload.
 */
using System.Collections.Generic;

public class WeaponManagerSave : ISavePack
{
    public List<Shelter.WeaponManager.AmmoData> totalAmmo = new List<Shelter.WeaponManager.AmmoData>();

    public List<Shelter.WeaponManager.AmmoData> availableAmmo = new List<Shelter.WeaponManager.AmmoData>();


    public bool BinaryData(out int id, out byte[] data)
    {
        data = null;
        id = int.MinValue;
        // Returns false with no id or data, and DeserializeBinary ignores its input.
        return false;
    }

    public void DeserializeBinary(Dictionary<int, byte[]> data)
    {
    }

    public void BeforeSave()
    {
    }

    public void AfterLoad()
    {
        Game.CurrentShelterGameService.WeaponManager.ApplySave(totalAmmo, availableAmmo);
    }

    public WeaponManagerSave Set(Shelter.WeaponManager weaponManager)
    {
        totalAmmo = new List<Shelter.WeaponManager.AmmoData>();
        // Adds one entry per WeaponType value, in Enum.GetValues order; totalAmmo stores
        // CurrentAvailableAmmo.
        foreach (Shelter.WeaponManager.WeaponType type in System.Enum
                     .GetValues(typeof(Shelter.WeaponManager.WeaponType)))
        {
            totalAmmo.Add(new Shelter.WeaponManager.AmmoData(type, weaponManager.CurrentAvailableAmmo(type)));
        }

        availableAmmo = new List<Shelter.WeaponManager.AmmoData>();
        // availableAmmo stores CurrentHeldAmmo, and AfterLoad passes the two lists in this order.
        foreach (Shelter.WeaponManager.WeaponType type in System.Enum
                     .GetValues(typeof(Shelter.WeaponManager.WeaponType)))
        {
            availableAmmo.Add(new Shelter.WeaponManager.AmmoData(type, weaponManager.CurrentHeldAmmo(type)));
        }

        return this;
    }
}
