/*
 * Slot that snaps a registered item to its anchor as a child and can turn its collider on or off
 * for the item in hand.
 */
using UnityEngine;

namespace Spawnpoints
{
    public class SlotSpawnPoint : PolymorphicOutlineSpawnPoint
    {
        [SerializeField] private CustomCursor customCursor;

        public CustomCursor CustomCursor => customCursor;
        
        public bool TryGetSpawn<T>(out T result) where T : class, IMovable
        {
            // Succeeds only if the current spawn exists and is of type T.
            result = spawn as T;
            return result != null;
        }

        public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
        {
            base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
            // Parented first, then moved to WhereTo's position and rotation after the base
            // registration.
            toRegister.gameObject.transform.SetParent(transform);
            toRegister.gameObject.transform.position = WhereTo.position;
            toRegister.gameObject.transform.rotation = WhereTo.rotation;
        }

        public void RefreshColliderEnabled()
        {
            // The collider is on only while the held item, if any, could be dropped here.
            collider.enabled = SpawnPoint.CheckDestination(Player.Me.ActiveMovable, this, false);
        }
    }
}
