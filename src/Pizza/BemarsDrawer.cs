/*
 * Makes a drawer that moves between set transforms save and restore its position, and lets it
 * drive a VirtualDrawer. Awake registers it with the kitchen object container and the save
 * manager, and OnDestroy undoes both registrations. On save, BemarsDrawerSave stores the current
 * position index. After load, it moves the drawer straight to that index. Once all loading is
 * done, it refreshes the frame's drawer spawn points and then re-seats whatever sits in the
 * drawer's child spawn points.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using LanleTix;

namespace Pizza
{
    public class BemarsDrawer : MoveBetweenTransforms, ISaveable
    {
        /// <summary>
        /// True only at position index 0.
        /// </summary>
        public bool IsLockedInStand => currentPositionIndex == 0;
        public bool SaveInDefaultSave => false;
        public int SavePriority => 0;

        private VirtualDrawer virtualDrawer;

        /// <summary>
        /// Must run before ProcessVirtualDrawerState, which calls into the stored drawer without a
        /// null check.
        /// </summary>
        public void Init(VirtualDrawer virtualDrawer)
        {
            this.virtualDrawer = virtualDrawer;
        }

        public void ProcessVirtualDrawerState()
        {
            virtualDrawer.ProcessInput();
        }

        protected override void Awake()
        {
            base.Awake();

            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
            Game.SaveLoadManager.RegisterToSave(this);
        }

        protected virtual void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject<BemarsDrawer>(this);
            Game.SaveLoadManager.UnregisterFromSave(this);
        }

        /// <summary>
        /// Each child spawn point that holds a movable is cleared, and the movable is moved back
        /// onto that same spawn. This re-places it after the drawer has reached its loaded
        /// position.
        /// </summary>
        void RepositionAttachedMovables()
        {
            SpawnPoint[] spawnPoints = GetComponentsInChildren<SpawnPoint>();
            foreach(SpawnPoint spawn in spawnPoints)
            {
                IMovable movable = spawn.spawn;

                if (movable != null)
                {
                    spawn.UnregisterMovable();
                    Singleton<ActionsManager>.Me.Move(movable, spawn);
                }
            }
        }

        [Serializable]
        public class BemarsDrawerSave : ISavePack, ILoadActionsHandler
        {
            public int SavedPositionIndex;

            public void AfterLoad()
            {
                Game.KitchenServices.ObjectContainer?.GetObject<BemarsDrawer>()?.MoveToPositionImmediate(SavedPositionIndex);
            }

            public void BeforeSave()
            {
            }

            /// <summary>
            /// Reports false with null data and int.MinValue as the id, so only SavedPositionIndex
            /// is saved.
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

            public void HandleAfterLoadAll()
            {
                Game.KitchenServices.ObjectContainer?.GetObject<BemarsFrame>()?.UpdateDrawerSpawnPoints();
                Game.KitchenServices.ObjectContainer?.GetObject<BemarsDrawer>()?.RepositionAttachedMovables();
            }

            internal ISavePack Set(BemarsDrawer bemarsDrawer)
            {
                SavedPositionIndex = bemarsDrawer.currentPositionIndex;
                return this;
            }
        }

        public ISavePack SaveYourself()
        {
            return new BemarsDrawerSave().Set(this);
        }
    }
}
