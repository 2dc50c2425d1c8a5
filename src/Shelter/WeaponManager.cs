/*
 * Tracks the equipped weapon and two per-weapon-type ammo counts, available and held, and saves
 * them. Initialize hooks the ActionsManager pickup and drop events and registers for saving;
 * Deinitialize unhooks, unequips, clears both lists and unregisters, so the two must be paired.
 * Picking up an IWeapon makes it current, turns off Player.Me.Smooth and raises onEquipWeapon; any
 * drop raises onUnequipWeapon and turns Smooth back on. Ammo changes raise events carrying the new
 * total for that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleTix;

namespace Shelter
{
    public class WeaponManager : ISaveable
    {
        private IWeapon currentWeapon;

        /// <summary>
        /// When filled through the Add methods, each list holds at most one entry per weapon type;
        /// a missing entry reads as 0.
        /// </summary>
        private List<AmmoData> currentlyAvailableAmmo = new List<AmmoData>();
        private List<AmmoData> currentlyHeldAmmo = new List<AmmoData>();

        public Action<IWeapon> onEquipWeapon;
        public Action<IWeapon> onUnequipWeapon;

        public Action<WeaponType, int> AvailableAmmoChanged;
        public Action<WeaponType, int> HeldAmmoChanged;

        public IWeapon CurrentWeapon => currentWeapon;

        public void Initialize()
        {
            ActionsManager.OnPickUp += UpdateActiveWeapon;
            ActionsManager.OnDrop += ClearActiveWeapon;

            Game.SaveLoadManager.RegisterToSave(this);
        }

        public void Deinitialize()
        {
            ActionsManager.OnPickUp -= UpdateActiveWeapon;
            ActionsManager.OnDrop -= ClearActiveWeapon;
            ClearActiveWeapon();
            ClearAmmo();
            Game.SaveLoadManager.UnregisterFromSave(this);
        }

        public int CurrentAvailableAmmo(WeaponType weaponType)
        {
            AmmoData ammoData = currentlyAvailableAmmo.Find(x => x.weaponType == weaponType);
            return ammoData == null ? 0 : ammoData.totalAmmo;
        }

        public int CurrentHeldAmmo(WeaponType weaponType)
        {
            AmmoData ammoData = currentlyHeldAmmo.Find(x => x.weaponType == weaponType);
            return ammoData == null ? 0 : ammoData.totalAmmo;
        }

        /// <summary>
        /// Adds count to the type's entry or creates one; count may be negative and totals are not
        /// clamped, so 3 plus -5 gives -2.
        /// </summary>
        public void AddAvailableAmmo(WeaponType weaponType, int count)
        {
            if (currentlyAvailableAmmo.Any(x => x.weaponType == weaponType))
            {
                AmmoData ammoData = currentlyAvailableAmmo.Find(x => x.weaponType == weaponType);
                ammoData.totalAmmo += count;

                AvailableAmmoChanged?.Invoke(weaponType, ammoData.totalAmmo);
            }
            else
            {
                if (currentlyAvailableAmmo == null)
                {
                    currentlyAvailableAmmo = new List<AmmoData>();
                }

                currentlyAvailableAmmo.Add(new AmmoData {weaponType = weaponType, totalAmmo = count});

                AvailableAmmoChanged?.Invoke(weaponType, count);
            }
        }

        public void AddHeldAmmo(WeaponType weaponType, int count)
        {
            if (currentlyHeldAmmo.Any(x => x.weaponType == weaponType))
            {
                AmmoData ammoData = currentlyHeldAmmo.Find(x => x.weaponType == weaponType);
                ammoData.totalAmmo += count;

                HeldAmmoChanged?.Invoke(weaponType, ammoData.totalAmmo);
            }
            else
            {
                if (currentlyHeldAmmo == null)
                {
                    currentlyHeldAmmo = new List<AmmoData>();
                }

                currentlyHeldAmmo.Add(new AmmoData {weaponType = weaponType, totalAmmo = count});

                HeldAmmoChanged?.Invoke(weaponType, count);
            }

            // Outside sandbox mode, gaining held ammo takes the same amount from available: with
            // available 10, AddHeldAmmo(Rifle, 4) adds 4 to held and leaves available 6, raising
            // both events. Negative counts leave available unchanged.
            if (count > 0 && !GameManager.Me.IsSandboxMode)
            {
                AddAvailableAmmo(weaponType, -count);
            }
        }

        public void UpdateActiveWeapon(IMovable movable)
        {
            // Only IWeapon movables change the current weapon; other pickups are ignored.
            switch (movable)
            {
                case IWeapon weapon:
                    currentWeapon = movable as IWeapon;
                    Player.Me.Smooth = false;
                    onEquipWeapon?.Invoke(currentWeapon);
                    break;
            }
        }

        private void ClearActiveWeapon()
        {
            // Raised before clearing, with the weapon being dropped, or null if none was current.
            onUnequipWeapon?.Invoke(currentWeapon);
            currentWeapon = null;

            Player.Me.Smooth = true;
        }

        private void ClearAmmo()
        {
            currentlyAvailableAmmo.Clear();
            currentlyHeldAmmo.Clear();
        }

        #region save

        public bool SaveInDefaultSave => true;

        /// <summary>
        /// There is no setter and no constructor here, so it stays 0.
        /// </summary>
        public int SavePriority { get; }

        #endregion

        public ISavePack SaveYourself()
        {
            // Packing is done by WeaponManagerSave.Set.
            return new WeaponManagerSave().Set(this);
        }

        /// <summary>
        /// Replaces both lists with new lists holding the same entries: the availableAmmo argument
        /// becomes the held list and totalAmmo becomes the available list. No change events are
        /// raised.
        /// </summary>
        public void ApplySave(List<AmmoData> totalAmmo, List<AmmoData> availableAmmo)
        {
            currentlyHeldAmmo = new List<AmmoData>(availableAmmo);
            currentlyAvailableAmmo = new List<AmmoData>(totalAmmo);
        }

        /// <summary>
        /// Ammo total for one weapon type, as stored in both lists.
        /// </summary>
        [Serializable]
        public class AmmoData
        {
            public WeaponType weaponType;
            public int totalAmmo;

            public AmmoData()
            {
            }

            public AmmoData(WeaponType type, int totalAmmo)
            {
                weaponType = type;
                this.totalAmmo = totalAmmo;
            }
        }

        public enum WeaponType
        {
            None,
            Rifle
        }
    }
}
