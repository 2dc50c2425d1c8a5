/*
 * Runs a timed collect-then-transform cycle. Objects inserted into the ObjectsContainer start or
 * extend a countdown. Each frame UpdateState counts it down, and once it is below zero and the
 * spawner is idle, the container's collected IDs go through MagicalObjectsTransformer and the
 * result is spawned. State moves Idle → CollectingObjects → Transforming → Idle: the container's
 * Inserted event drives the first step and the per-frame update drives the other two. Initialize
 * must run before a countdown can finish, because it creates the transformer. The nested SaveData
 * records every controller found in the scene by GlobalID, and on load restores its countdown,
 * state and spawned contents.
 */
namespace ProductsTransformation {
    using System;
    using Newtonsoft.Json;
    using UnityEngine;

    public class MagicalObjectsTransformationController : DummyMovable, ISaveable {
        [Header("[ Settings ]")]
        [SerializeField] private string configurationID;
        [SerializeField] private string globalID;        
        /// <summary>
        /// Evaluated at each insertion with the whole-seconds component of the current countdown.
        /// The output, in seconds, becomes the new countdown when leaving Idle, or is added to the
        /// countdown while collecting.
        /// </summary>
        [SerializeField] private AnimationCurve collectingObjectsSecondsTimeByRemainingTime;
        [Header("[ Sounds ]")] 
        [SerializeField] private string PutInSoundName ="PutInCauldron";
        [SerializeField] private string AmbientSoundName="AmbientCauldron";
        [SerializeField] private string BroomstickSoundName="BroomstickCauldron";
        [Header("[ References ]")]
        [SerializeField] private ObjectsContainer objectsContainer;
        [SerializeField] private MagicalObjectsSpawner magicalObjectsSpawner;
        [SerializeField] private DummySpawnPoint fluidSurfaceSpawnPoint;

        /// <summary>
        /// OnDeinitialize callbacks run once and are dropped in Deinitialize. OnExclusion callbacks
        /// run on every OnDisable and are kept.
        /// </summary>
        private Action OnDeinitialize;
        private Action OnExclusion;

        public bool IsInitialized { get; private set; }
        public TransformerState CurrentState { get; private set; }
        /// <summary>
        /// Decreases only while CollectingObjects. It can sit below zero while the spawner is still
        /// busy, and it keeps that value after the transformation starts.
        /// </summary>
        public TimeSpan CollectingObjectsCountdown { get; private set; }

        public string ConfigurationID => configurationID;
        public string GlobalID => globalID;
        public AnimationCurve CollectingObjectsSecondsTimeByRemainingTime => collectingObjectsSecondsTimeByRemainingTime;
        public ObjectsContainer ObjectsContainer => objectsContainer;
        public MagicalObjectsSpawner MagicalObjectsSpawner => magicalObjectsSpawner;
        public DummySpawnPoint FluidSurfaceSpawnPoint => fluidSurfaceSpawnPoint;
        private MagicalObjectsTransformer ObjectsTransformer { get; set; }

        public override bool SaveInDefaultSave => true;
        public override int SavePriority => 314;

        /// <summary>
        /// Called from SaveData.AfterLoad after Initialize. The values are taken as given, so a
        /// restored CollectingObjects state resumes counting on the next frame.
        /// </summary>
        public void SetupFromSave(TimeSpan collectingObjectsCountdown, TransformerState transformerState) {
            CollectingObjectsCountdown = collectingObjectsCountdown;
            CurrentState = transformerState;
        }
        
        /// <summary>
        /// The guard makes repeat calls harmless, so Start and a load can both call this without
        /// subscribing the insertion handler or registering for save twice.
        /// </summary>
        public void Initialize() {
            if (IsInitialized) { return;}

            ObjectsTransformer = new MagicalObjectsTransformer(ConfigurationID);
            ObjectsContainer.Initialize();
            ObjectsContainer.Inserted += ObjectsContainerOnInserted;
            MagicalObjectsSpawner.Initialize();
            IsInitialized = true;
            Game.SaveLoadManager.RegisterToSaveAsUnique(this);
        }

        /// <summary>
        /// Runs the deinitialize callbacks (which stop this transform's sounds) before tearing down
        /// the container and spawner and leaving the save registry.
        /// </summary>
        public void Deinitialize() {
            if (!IsInitialized) { return;}

            OnDeinitialize?.Invoke();
            OnDeinitialize = null;
                
            ObjectsContainer.Deinitialize();
            MagicalObjectsSpawner.Deinitialize();
            ObjectsContainer.Inserted -= ObjectsContainerOnInserted;
            IsInitialized = false;
            Game.SaveLoadManager.UnregisterFromSave(this);
        }

        /// <summary>
        /// Moving to a trash point turns off the container's per-frame scanning and sets Unknown.
        /// Both UpdateState and the insertion handler ignore that state, so no further countdown or
        /// transformation happens.
        /// </summary>
        public override void OnMoveStart(SpawnPoint to) {
            base.OnMoveStart(to);
            if (to is TrashSpawnPoint) {
                ObjectsContainer.enabled = false;
                CurrentState = TransformerState.Unknown;
            }
        }
        
        protected override void OnSpawnPointChanged() {
            base.OnSpawnPointChanged();
            // The surface spawn point is hidden while this object sits in the player's hand and
            // shown anywhere else.
            FluidSurfaceSpawnPoint.gameObject.SetActive(OwnerSpawnPoint != Player.Me.HandSpawnPoint);
        }
        
        public override void Start() {
            base.Start();
            Initialize();
            SetupSounds();
        }

        /// <summary>
        /// Every insertion plays the put-in sound at this transform, and a FairyTouch also plays
        /// the broomstick sound. The ambient sound follows the transform until disabling or
        /// deinitializing stops all its sounds.
        /// </summary>
        private void SetupSounds() {
            objectsContainer.Inserted += mb => {
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform(PutInSoundName,transform);
            };
            objectsContainer.Inserted += mb => {
                if (mb is FairyTouch) {
                    DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform(BroomstickSoundName,transform);
                }
            };
            
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(AmbientSoundName,transform);

            OnExclusion += () => {
                DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);
            };
            OnDeinitialize += () => {
                DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);
            };
        }

        /// <summary>
        /// With a held movable and a surface spawn point, a click drops the held object into that
        /// point instead of running the base click behaviour.
        /// </summary>
        public override void OnLeftClick() {
            if (FluidSurfaceSpawnPoint != null && Player.Me.ActiveMovable != null) {
                FluidSurfaceSpawnPoint.DropSomethingInto(Player.Me.ActiveMovable);
            } else {
                base.OnLeftClick();
            }
        }

        public override void Update() {
            base.Update();
            UpdateState();
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            Deinitialize();
        }

        /// <summary>
        /// Only stops sounds; the controller stays initialized and registered.
        /// </summary>
        protected void OnDisable() {
            OnExclusion?.Invoke();
        }

        /// <summary>
        /// Four parallel lists in which index i of each describes the same controller. They are
        /// only kept aligned because BeforeSave fills all four in one loop.
        /// </summary>
        [System.Serializable]
        public class SaveData : ISavePack {
            public System.Collections.Generic.List<string> idCollection;
            public System.Collections.Generic.List<TimeSpan> collectingObjectsCountdownCollection;
            public System.Collections.Generic.List<MagicalObjectsTransformationController.TransformerState> stateCollection;
            public System.Collections.Generic.List<ObjectsIDCollection> containersIDCollections;

            /// <summary>
            /// Every controller found is initialized first, which creates its transformer and
            /// container lists before state is restored. Each entry whose id matches GlobalID is
            /// then applied; a controller with no match keeps its current values.
            /// </summary>
            public void AfterLoad() {
                MagicalObjectsTransformationController[] transformationControllerCollection =
                    FindObjectsOfType<MagicalObjectsTransformationController>();
                foreach (var controller in transformationControllerCollection) {
                    controller.Initialize();
                    for (int i = 0; i < idCollection.Count; i++) {
                        if (idCollection[i] == controller.GlobalID) {
                            controller.SetupFromSave( collectingObjectsCountdownCollection[i], stateCollection[i]);
                            controller.MagicalObjectsSpawner.SpawnElements(containersIDCollections[i]);
                        }
                    }
                }
            }

            /// <summary>
            /// The lists are rebuilt from scratch on every save so stale entries never remain.
            /// Inactive controllers are not returned by FindObjectsOfType, so they are not
            /// recorded.
            /// </summary>
            public void BeforeSave() {
                MagicalObjectsTransformationController[] transformationControllerCollection =
                    FindObjectsOfType<MagicalObjectsTransformationController>();
                idCollection = new System.Collections.Generic.List<string>();
                collectingObjectsCountdownCollection = new System.Collections.Generic.List<TimeSpan>();
                stateCollection = new System.Collections.Generic.List<TransformerState>();
                containersIDCollections = new System.Collections.Generic.List<ObjectsIDCollection>();
                foreach (var controller in transformationControllerCollection) {
                    idCollection.Add(controller.GlobalID);
                    collectingObjectsCountdownCollection.Add(controller.CollectingObjectsCountdown);
                    stateCollection.Add(controller.CurrentState);
                    // Saved contents come from the spawner's current collection, not from what is
                    // still inside the container.
                    containersIDCollections.Add(controller.MagicalObjectsSpawner.CurrentObjectsIDCollection);
                }
            }

            /// <summary>
            /// Reports no binary payload; all state travels in the serialized lists.
            /// </summary>
            public bool BinaryData(out int id, out byte[] data) {
                id = -1;
                data = null;
                return false;
            }

            public void DeserializeBinary(System.Collections.Generic.Dictionary<int, byte[]> data) {
            }
        }

        public enum TransformerState {
            Idle = 0,
            CollectingObjects = 1,
            Transforming = 2,
            Unknown = 3,
        }

        /// <summary>
        /// Example: a 2 s countdown at 60 fps crosses zero after about 120 frames. If the spawner
        /// is still busy, the switch waits while the countdown keeps falling. Transforming then
        /// lasts until the spawner finishes spawning the outputs, after which the container accepts
        /// objects again.
        /// </summary>
        private void UpdateState() {
            if (CurrentState ==TransformerState.CollectingObjects) {
                CollectingObjectsCountdown = CollectingObjectsCountdown.Subtract(TimeSpan.FromSeconds(Time.deltaTime));
                if (CollectingObjectsCountdown.TotalMilliseconds < 0 && MagicalObjectsSpawner.IsSpawning == false) {
                    CurrentState = TransformerState.Transforming;
                    ObjectsIDCollection outputObjectsIDCollection = ObjectsTransformer.TransformObjects(ObjectsContainer.GetContentObjectsIDCollection());
                    // Turning the container off before spawning stops its per-frame scan from
                    // taking the freshly spawned outputs back in; it is turned on again when the
                    // state returns to Idle.
                    ObjectsContainer.enabled = false;
                    ObjectsContainer.ClearContent();
                    MagicalObjectsSpawner.SpawnElements(outputObjectsIDCollection);
                }
            } else if (CurrentState ==TransformerState.Transforming && MagicalObjectsSpawner.IsSpawning==false) {
                CurrentState = TransformerState.Idle;
                ObjectsContainer.enabled = true;
            }
        }

        /// <summary>
        /// Example: in Idle with countdown 0, the curve at 0 returns, say, 5, so collecting starts
        /// with 5 s. A later insert at 3.4 s left evaluates the curve at 3 and adds that value.
        /// From Transforming, the countdown is not reset, so a negative value triggers another
        /// transformation as soon as the spawner is idle.
        /// </summary>
        private void ObjectsContainerOnInserted(MonoBehaviour monoBehaviour) {
            float countdown = CollectingObjectsSecondsTimeByRemainingTime.Evaluate(CollectingObjectsCountdown.Seconds);
            switch (CurrentState) {
                case TransformerState.Idle:
                    CurrentState = TransformerState.CollectingObjects;
                    CollectingObjectsCountdown = TimeSpan.FromSeconds(countdown);
                    break;
                case TransformerState.CollectingObjects:
                    CollectingObjectsCountdown = CollectingObjectsCountdown.Add(TimeSpan.FromSeconds(countdown));
                    break;
                case TransformerState.Transforming:
                    CurrentState = TransformerState.CollectingObjects;
                    break;
                default: 
                    break;
            }
        }

        /// <summary>
        /// Returns a pack with empty lists; BeforeSave fills them from all controllers in the
        /// scene.
        /// </summary>
        ISavePack ISaveable.SaveYourself() {
            return new SaveData();
        }
    }
}
