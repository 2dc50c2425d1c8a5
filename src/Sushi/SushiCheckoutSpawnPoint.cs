/*
 * A checkout spawn point groups child spawn points where the player drops a plate and other items,
 * and has a lock that fixes the dish in place. While a main-plate child holds something, Update
 * watches for the special-action button while the point or any held item is hovered, and flips the
 * lock. Locking makes held containers unclickable and marks them as in checkout. The lock is saved
 * per id and restored after every object has loaded, but it stays locked only if a plate container
 * is still present. Drops go to the first empty child whose destinations match the movable, and
 * outlines follow the same rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Spawnpoints;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class SushiCheckoutSpawnPoint : SlotSpawnPoint, ICheckoutStandCursorProvider, ISaveable
    {
        /// <summary>
        /// GetDishLockedLocalizationKey returns the confirm key while unlocked and the unconfirm
        /// key while locked.
        /// </summary>
        private const string UNLOCK_DISH_LOCK_KEY = "unconfirm_dish";
        private const string LOCK_DISH_LOC_KEY = "confirm_dish";

        private bool isDishLocked;

        /// <summary>
        /// The argument says whether listeners should apply the change at once. Awake and load pass
        /// true, and ToggleDishLocked passes false.
        /// </summary>
        public event Action<bool> OnDishLockedStateChange;
        public event Action<SushiCheckoutSpawnPoint> Clicked;

        /// <summary>
        /// True when a child that accepts SushiMainPlate currently holds an item. It gates the lock
        /// toggle in Update.
        /// </summary>
        public bool CanLockDish => spawnPoints.Exists(x => x.movableDestinations.Contains(MovableDestination.SushiMainPlate) && x.spawn != null); 

        public bool CanBeginLaunch => Player.Me.ActiveMovable != null && CheckMove(Player.Me.ActiveMovable);

        public bool IsDishLocked => isDishLocked;

        public bool SaveInDefaultSave => false;

        public int SavePriority => 0;

        /// <summary>
        /// Only the lock flag and the id go into the pack. The held items are not saved here.
        /// </summary>
        public ISavePack SaveYourself()
        {
            return new Save
            {
                isLocked = isDishLocked,
                id = id
            };
        }

        [Serializable]
        private class Save : ISavePack, ILoadActionsHandler
        {
            public bool isLocked;
            public int id;
            
            /// <summary>
            /// Returns false with no binary payload, so the state travels only in the serialized
            /// fields.
            /// </summary>
            public bool BinaryData(out int id, out byte[] data)
            {
                id = int.MinValue;
                data = null;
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
            }

            /// <summary>
            /// Runs after everything has loaded, so the owner can be found by id among the
            /// instances that registered in Awake. The flag is restored only when a plate container
            /// is present, and then listeners get an immediate update.
            /// </summary>
            public void HandleAfterLoadAll()
            {
                var search = Game.KitchenServices.ObjectContainer.GetObjects<SushiCheckoutSpawnPoint>(false);
                var owner = search.Find(x => x.id == id);
                if (owner == null)
                {
                    Debug.LogError($"Owning spawn point for {GetType().FullName} was not found!");
                    return;
                }

                owner.isDishLocked = owner.GetMainPlate() != null && isLocked;

                owner.UpdateDishLockedState(true);
            }
        }

        /// <summary>
        /// Registering with the object container is what lets the save pack find this instance by
        /// id after load.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            Game.SaveLoadManager.RegisterToSave(this);
            Game.KitchenServices.ObjectContainer.RegisterObject(this);
            UpdateDishLockedState(true);
        }
        
        private void OnDestroy()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);
            Game.KitchenServices.ObjectContainer.UnRegisterObject(this);
        }

        private void UpdateDishLockedState(bool moveImmediate = false)
        {
            OnDishLockedStateChange?.Invoke(moveImmediate);
        }

        /// <summary>
        /// Children are emptied first, then the base class destroys its own movable.
        /// </summary>
        public override void DestroyMovable()
        {
            foreach (var spawnPoint in spawnPoints)
            {
                spawnPoint.DestroyMovable();
            }

            base.DestroyMovable();
        }

        [CanBeNull]
        public SushiPlateContainer GetMainPlate()
        {
            // Returns the first child holding a SushiPlateContainer, or null when there is none.
            var searchResult = spawnPoints.Find(x => x.spawn is SushiPlateContainer);
            if (searchResult == null)
            {
                return null;
            }

            return searchResult.spawn as SushiPlateContainer;
        }

        /// <summary>
        /// On hover, outlines appear only when ShouldShowInteractionPrompt agrees. Leaving always
        /// hides both the child outlines and the item outlines.
        /// </summary>
        public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
        {
            if (over)
            {
                if (ShouldShowInteractionPrompt())
                {
                    ShowOutlines();
                }
            }
            else
            {
                HideOutlines();
            }
        }

        public string GetDishLockedLocalizationKey()
        {
            return !isDishLocked? 
                LOCK_DISH_LOC_KEY : UNLOCK_DISH_LOCK_KEY;
        }

        /// <summary>
        /// With something in hand, only the first empty child that accepts it is outlined, and a
        /// polymorphic child refreshes its mesh first. With an empty hand, the held items are
        /// outlined instead.
        /// </summary>
        private void ShowOutlines()
        {
            var movable = Player.Me.ActiveMovable;
            if (movable != null)
            {
                var firstEmptySubSpawnPoint = GetFirstEmptySubSpawnPointForMovable(movable);
                if (firstEmptySubSpawnPoint != null)
                {
                    if (firstEmptySubSpawnPoint is PolymorphicOutlineSpawnPoint p)
                    {
                        p.RefreshMeshForOutline();
                    }
                    
                    firstEmptySubSpawnPoint.ShowOutline(true);
                }
            }
            else
            {
                SetOutlineForAllSubSpawnPointsMovables(true);
            }
        }

        private void HideOutlines()
        {
            SetOutlineForAllSubSpawnPoints(false);
            SetOutlineForAllSubSpawnPointsMovables(false);
        }

        private void SetOutlineForAllSubSpawnPoints(bool active)
        {
            foreach (var spawnPoint in spawnPoints)
            {
                spawnPoint.ShowOutline(active);
            }
        }

        private void SetOutlineForAllSubSpawnPointsMovables(bool active)
        {
            foreach (var spawnPoint in spawnPoints)
            {
                // The cast requires every held item to be a Clickable, or it throws.
                if (spawnPoint.spawn != null)
                {
                    ((Clickable)spawnPoint.spawn).ShowOutline(active);
                }
            }
        }

        public override void Update()
        {
            if (CanLockDish)
            {
                // Hovering the point itself or any held clickable item counts.
                if (IsHovered || spawnPoints.Exists(x => x.spawn is Clickable c && c.IsHovered))
                {
                    if (Game.Input.SpecialAction.GetButtonDown(true, GetDishLockedLocalizationKey()))
                    {
                        ToggleDishLocked();
                    }
                }
            }
            
            base.Update();
        }

        /// <summary>
        /// Flips the lock and updates each held item, cast to Container: while locked it is
        /// unclickable and flagged as in checkout, and unlocking reverses both. Listeners get a
        /// non-immediate update.
        /// </summary>
        public void ToggleDishLocked()
        {
            isDishLocked = !isDishLocked;

            foreach (var spawnPoint in spawnPoints)
            {
                if (spawnPoint.spawn != null)
                {
                    var container = (Container)spawnPoint.spawn;
                    container.CanBeClicked = !isDishLocked;
                    container.containerInCheckout = isDishLocked;
                }
            }

            UpdateDishLockedState();
        }

        /// <summary>
        /// Clicked is raised before any check, so listeners hear about clicks even while locked.
        /// When unlocked with an empty hand, the first held movable gets the click, and the base
        /// handling runs after it.
        /// </summary>
        public override void OnLeftClick()
        {
            Clicked?.Invoke(this);

            if (IsDishLocked)
            {
                return;
            }

            if (Player.Me.ActiveMovable == null)
            {
                var movable = GetFirstMovable();
                if (movable.IsNotNull())
                {
                    movable.OnLeftClick();
                }
            }

            base.OnLeftClick();
        }

        /// <summary>
        /// Drops the movable into the first empty matching child through ActionsManager. If the
        /// destination check fails or no child fits, it returns without invoking the callback.
        /// </summary>
        protected override void DetermineWhatToDoWithMovable(IMovable movable, OnMoveEndCallback callback)
        {
            if (!CheckDestination(movable, this, false))
            {
                return;
            }

            var emptySpawnPoint = GetFirstEmptySubSpawnPointForMovable(movable);
            if (emptySpawnPoint == null)
            {
                return;
            }
            
            Singleton<ActionsManager>.Me.Drop(emptySpawnPoint,() =>
            {
                callback?.Invoke();
            }, true);
        }
        
        protected override bool CheckMove(IMovable movable)
        {
            // The cast to UnityEngine.Object makes Unity's overloaded null check also catch
            // destroyed objects.
            return (UnityEngine.Object)movable != null && GetFirstEmptySubSpawnPointForMovable(movable) != null;
        }

        /// <summary>
        /// Destroys the contents, then unlocks only if locked, so an unlocked point stays unlocked.
        /// </summary>
        public void Clear()
        {
            DestroyMovable();
            if (isDishLocked)
            {
                ToggleDishLocked();
            }
        }

        /// <summary>
        /// When empty, the prompt shows only if the held movable fits, and CheckMove returns false
        /// for an empty hand. When anything is held, the prompt always shows.
        /// </summary>
        private bool ShouldShowInteractionPrompt()
        {
            var isEmpty = spawnPoints.All(x => x.spawn == null);
            return (isEmpty && CheckMove(Player.Me.ActiveMovable)) || !isEmpty;
        }

        /// <summary>
        /// A child matches when any of its destinations is among the movable's
        /// PossibleDestinations, and list order sets the priority. Example: if child A is occupied
        /// and child B is empty, and both accept plates, B is returned.
        /// </summary>
        private SpawnPoint GetFirstEmptySubSpawnPointForMovable(IMovable movable)
        {
            foreach (var spawnPoint in spawnPoints)
            {
                var isEmpty = spawnPoint.spawn == null;
                var isMatch = spawnPoint.movableDestinations.Any(x => movable.PossibleDestinations.Contains(x));

                if (isEmpty && isMatch)
                {
                    return spawnPoint;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first held item that is an IMovable, or null.
        /// </summary>
        public IMovable GetFirstMovable()
        {
            foreach (var spawnPoint in spawnPoints)
            {
                if (spawnPoint.spawn != null
                    && spawnPoint.spawn is IMovable m)
                {
                    return m;
                }
            }

            return null;
        }

        /// <summary>
        /// Draws a small editor marker at the point's position.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.DrawWireSphere(transform.position, 0.1f);
        }
    }
}
