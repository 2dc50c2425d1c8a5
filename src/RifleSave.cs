/*
 * Save record for a rifle that holds its loaded ammo and the types of its unlocked upgrades. Set
 * fills it before the base data, and the values are applied to the loaded rifle after the base
 * restores it.
 */
using System.Collections.Generic;
using Shelter;
using UnityEngine;

public class RifleSave : DummySave
{
    public int loadedAmmo;
    
    public List<Rifle.Upgrade> unlockedUpgrades = new List<Rifle.Upgrade>();
    
    public override MovableSave Set(IMovable movable)
    {
        Rifle rifle = movable as Rifle;

        loadedAmmo = rifle.LoadedAmmo;
        foreach (WeaponUpgrade upgrade in rifle.WeaponUpgrades)
        {
            if (upgrade.IsUnlocked)
            {
                unlockedUpgrades.Add(upgrade.UpgradeType);
            }
        }
        
        return base.Set(movable);
    }

    public override IMovable AfterLoadMovable()
    {
        Rifle rifle = base.AfterLoadMovable() as Rifle;

        if (rifle != null)
        {
            rifle.ApplySave(loadedAmmo, unlockedUpgrades);
        }

        // Returns null when the base result is not a Rifle.
        return rifle;
    }
}
