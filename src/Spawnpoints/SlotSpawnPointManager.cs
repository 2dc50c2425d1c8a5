using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using LanleTix;
using UnityEngine;

namespace Spawnpoints
{
    /// <summary>
    /// Groups slots, relays their register and unregister events, and optionally toggles the solid
    /// colliders of items as they enter or leave a slot.
    /// </summary>
    public class SlotSpawnPointManager : MonoBehaviour
    {
        [SerializeField] private List<SlotSpawnPoint> spawnPoints;

        [SerializeField] private bool disableCollidersOnRegister = default;

        [SerializeField] private bool enableCollidersOnUnregister = default;

        public event Action<IMovable> MovableRegistered;

        public event Action<IMovable> MovableUnregistered;

        // spawnPoints is Serializable field, so it should be fine to expose it as an IReadOnly
        public IReadOnlyList<SpawnPoint> SpawnPoints => spawnPoints;

        /// <summary>
        /// Subscribes once for the serialized list. Slots added to the list later are not hooked
        /// up.
        /// </summary>
        private void Awake()
        {
            foreach (SlotSpawnPoint spawnPoint in spawnPoints)
            {
                spawnPoint.MovableRegistered += OnMovableRegistered;
                spawnPoint.MovableUnregistered += OnMovableUnregistered;
            }
        }

        private void OnMovableUnregistered(IMovable movable)
        {
            if (enableCollidersOnUnregister)
            {
                // Only non-trigger colliders are touched, so trigger volumes on the item keep
                // their state.
                foreach (Collider collider in movable.gameObject.GetComponents<Collider>())
                {
                    if (!collider.isTrigger)
                    {
                        collider.enabled = true;
                    }
                }
            }

            MovableUnregistered?.Invoke(movable);
        }

        private void OnMovableRegistered(IMovable movable)
        {
            if (disableCollidersOnRegister)
            {
                foreach (Collider collider in movable.gameObject.GetComponents<Collider>())
                {
                    if (!collider.isTrigger)
                    {
                        collider.enabled = false;
                    }
                }
            }

            MovableRegistered?.Invoke(movable);
        }

        [CanBeNull]
        public SpawnPoint GetFirstEmpty()
        {
            // Slots are scanned in list order, so the serialized order decides fill priority.
            return spawnPoints.Find(x => x.spawn == null);
        }

        [CanBeNull]
        public SpawnPoint GetNextEmpty(SpawnPoint reference)
        {
            // If reference is not in the list, IndexOf returns -1 and the search starts from index
            // 0.
            for (int i = spawnPoints.IndexOf(reference) + 1; i < spawnPoints.Count; i++)
            {
                if (spawnPoints[i].spawn == null)
                {
                    return spawnPoints[i];
                }
            }

            return null;
        }

        public bool HasAnyFilledSpawnPoint()
        {
            return GetFirstFilledSpawnPoint() != null;
        }

        public bool HasAnyEmptySpawnPoint()
        {
            return GetFirstEmpty() != null;
        }

        /// <summary>
        /// Returns first filled spawn point;
        /// In case if all spawn points are empty - returns null
        /// </summary>
        public SpawnPoint GetFirstFilledSpawnPoint()
        {
            return GetFirstFilledSpawnPoint(out int _);
        }

        /// <summary>
        /// Returns first filled spawn point and it's index;
        /// In case if all spawn points are empty - returns null and index of -1
        /// </summary>
        public SpawnPoint GetFirstFilledSpawnPoint(out int index)
        {
            for (int i = 0; i < spawnPoints.Count; i++)
            {
                if (spawnPoints[i].spawn != null)
                {
                    index = i;
                    return spawnPoints[i];
                }
            }

            index = -1;
            return null;
        }
        
        /// <summary>
        /// Tries to select a free slot and move the movable
        /// Returns true if we managed to move the movable, false if not
        /// </summary>
        public bool TryMoveMovableToSlot(IMovable movable, Vector3? fromPosition = null,
            SpawnPoint spawnPoint = null, OnMoveEndCallback success = null, OnMoveEndCallback fail = null)
        {
            // Get a free slot
            if (spawnPoint == null)
            {
                // Without an explicit target, the first empty slot in list order is used.
                spawnPoint = GetFirstEmpty();
            }

            if (spawnPoint == null)
            {
                return false;
            }
            
            // Select the movable
            if (fromPosition.HasValue)
            {
                // Teleporting to fromPosition before activation makes the move animation start
                // from there.
                movable.gameObject.transform.position = fromPosition.Value;
            }

            movable.gameObject.SetActive(true);

            // Move it
            Singleton<ActionsManager>.Me.Move(
                movable,
                spawnPoint,
                success,
                fail);

            // True means a move was issued. The move itself can still fail later through the fail
            // callback.
            return true;
        }

        public int GetNumEmptySlots()
        {
            return spawnPoints.Count(x => x.spawn == null);
        }

        public int GetNumFilledSlots()
        {
            // Derived from the empty count, so both counts always add up to spawnPoints.Count.
            return spawnPoints.Count - GetNumEmptySlots();
        }

        /// <summary>
        /// Spawn point manager will attempt to move as many movables as possible.
        /// If it doesn't have enough slots available, it'll only move the amount of movables it has slots for.
        /// It's left as an exercise to the caller to avoid over-submitting movables.
        /// </summary>
        /// <returns>True if all the movables were moved, false otherwise.</returns>
        public bool TryMoveMovablesToSlots(
            IReadOnlyList<IMovable> movables,
            Vector3? fromPosition = null,
            Action onSuccessfulCompletion = null)
        {
            // Get the empty spawn points
            int numMoved = 0;
            int numCompleted = 0;

            // Movables are paired with empty slots in order. For example, with 3 movables and
            // empty slots at indices 1 and 4, two are moved and the method returns false.
            foreach (SlotSpawnPoint spawnPoint in spawnPoints)
            {
                if (spawnPoint.spawn != null)
                {
                    continue;
                }

                // We've reached our input array's end?
                if (numMoved >= movables.Count)
                {
                    break;
                }

                IMovable movableToMove = movables[numMoved];

                TryMoveMovableToSlot(movableToMove, fromPosition, spawnPoint, () =>
                {
                    // The callback runs once, when the last of all the movables has landed.
                    if (++numCompleted == movables.Count)
                    {
                        onSuccessfulCompletion?.Invoke();
                    }
                });

                numMoved++;
            }

            // An empty input list returns true without moving anything.
            return numMoved == movables.Count;
        }

        /// <summary>
        /// Re-evaluates every slot's collider against the currently held item.
        /// </summary>
        public void OnOwnerHovered()
        {
            foreach (SlotSpawnPoint slotSpawnPoint in spawnPoints)
            {
                slotSpawnPoint.RefreshColliderEnabled();
            }
        }
    }
}
