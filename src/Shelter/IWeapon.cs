/*
 * A weapon that can be moved, owned and clicked, has a weapon type, and can be put back onto its
 * holder.
 */
using UnityEngine;

namespace Shelter {

    public interface IWeapon : IMovable, IOwnerable, IClickable {
        WeaponManager.WeaponType WeaponType { get; }
        void PutWeaponOntoHolder();
    }
}
