/*
 * Extends DummyMovable with an ammo type that is set in the Unity inspector and read-only to
 * callers.
 */
using UnityEngine;

namespace Shelter {
    public class Ammo : DummyMovable {
        public enum Types {
            Normal
        }

        [SerializeField] private Types ammoType = Types.Normal;
        public Types CurrentType => ammoType;
    }
}
