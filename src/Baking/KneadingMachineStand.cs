/*
 * Runs a kneading machine stand in which a tool spawn point takes a mixer attachment, a main spawn
 * point takes a container, and a switch starts a timed blend. Registration events on the two spawn
 * points lock and unlock the switch, the tool and the container against each other. The switch's
 * mode change sets rotation and locks, and its turn-on event blends the container contents once
 * and starts a countdown. Update spins the tool parent along an animation curve while rotation is
 * on. The remaining countdown and the rotation flag are saved and restored, so an interrupted
 * blend resumes.
 */
namespace Baking
{
    using DarkTonic.MasterAudio;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using LanleTix;

    public class KneadingMachineStand : WorkStand
    {
        [Header("KneadingMachine")]
        [SerializeField]
        private float blendingTime;

        [SerializeField]
        private GameObject toolParent;

        [SerializeField]
        private bool canRotate;

        [SerializeField]
        private Switch sw;

        [SerializeField]
        private SpawnPoint toolSpawnPoint;

        /// <summary>
        /// Seconds still to run in the current blend. TimerToTurnOff counts it down, it is zero
        /// when the machine is idle, and it is saved so a blend can resume after loading.
        /// </summary>
        private float leftBlendingTime;

        public AnimationCurve rotateCurve;
        public float rotateMult;

        /// <summary>
        /// Time fed to rotateCurve, so the spin speed follows the curve over the blend.
        /// TimerToTurnOff seeds it from how much of blendingTime has already elapsed.
        /// </summary>
        private float mixStartTime;


        /// <summary>
        /// Attachment currently on the tool spawn point, or null. Blend reads it to check the dough
        /// consistency.
        /// </summary>
        private KneadingMachineTool kneadingMachineTool;

        public KneadingMachineTool KneadingMachineTool => kneadingMachineTool;

        public override void Start()
        {
            base.Start();
            
            // Container arrivals and departures on the main spawn point decide whether the tool
            // may be taken off.
            MainSpawnPoint.MovableRegistered += ContainerSpawnPointMovableRegister;
            MainSpawnPoint.MovableUnregistered += ContainerSpawnPointMovableUnregister;

            toolSpawnPoint.MovableRegistered += ToolSpawnPointMovableRegistered;
            toolSpawnPoint.MovableUnregistered += ToolSpawnPointMovableUnregistered;
        }

        public override void Awake()
        {
            base.Awake();

            sw.OnSwitchValue += OnSwitchMode;

            sw.OnSwitchOn += OnSwitchOn;
            sw.OnClick += HandleSwitchOnClick;
            // The switch starts locked and is unlocked only once a valid tool is attached.
            sw.Lock();
        }

        public override void Update()
        {
            if (canRotate)
            {
                mixStartTime += Time.deltaTime;
                // The curve value at the current point of the blend, times deltaTime and
                // rotateMult, gives this frame's angle in degrees, so the spin does not depend on
                // frame rate.
                var angle = rotateCurve.Evaluate(mixStartTime) * Time.deltaTime * rotateMult;
                toolParent.transform.Rotate(Vector3.up, angle, Space.World);
            }
        }

        private void ToolSpawnPointMovableRegistered(IMovable movable)
        {
            if (movable == null)
            {
                Debug.LogError(movable + " is null!");
                return;
            }

            // Only an object with a KneadingMachineTool component counts as an attachment.
            // Anything else leaves the field null and the switch locked.
            kneadingMachineTool = movable.gameObject.GetComponent<KneadingMachineTool>();
            if (kneadingMachineTool != null)
            {
                // Parenting under toolParent makes the attachment spin with Update's rotation. A
                // kinematic rigidbody keeps physics from fighting that transform change.
                movable.gameObject.transform.SetParent(toolParent.transform);
                movable.PhysicsController.MoveRigidbody.isKinematic = true;
                sw.Unlock();
            }
            else
            {
                Debug.LogError("Wrong tool.");
            }
        }

        private void ToolSpawnPointMovableUnregistered(IMovable movable)
        {
            // Removing the attachment locks the switch again, so the machine cannot be started
            // without a tool.
            kneadingMachineTool = null;
            sw.Lock();
        }

        private void ContainerSpawnPointMovableRegister(IMovable movable)
        {
            // While a container is present, the attachment is blocked from pickup and the dummy's
            // colliders move to the Clickable layer.
            SetKneadingMachineToolsBlockade(true);
            
            var dummyMovable = toolParent.GetComponentInChildren<DummyMovable>();
            if (dummyMovable != null)
            {
                SetLayerOnColliders(dummyMovable, "Clickable");
            }

            // LockTransferContext doubles as the container-present flag that OnSwitchMode reads
            // when it decides the tool blockade.
            MainSpawnPoint.LockTransferContext = true;
        }

        private void ContainerSpawnPointMovableUnregister(IMovable movable)
        {
            // The tool spawn point stays locked only while the switch is still in running mode 1.
            toolSpawnPoint.IsLocked = sw.Mode == 1;

            var dummyMovable = toolParent.GetComponentInChildren<DummyMovable>();
            if (dummyMovable != null)
            {
                // Frees the dummy for pickup and returns its colliders to the IngredientArea
                // layer.
                dummyMovable.cantPickup = false;
                
                SetLayerOnColliders(dummyMovable, "IngredientArea");
            }

            MainSpawnPoint.LockTransferContext = false;
        }

        private void OnSwitchMode(float switchMode)
        {
            // Mode 1 means running: the tool spins, and the tool, the container clicks and the
            // main spawn point are all locked. In any other mode the tool stays blocked only while
            // a container is present.
            canRotate = switchMode == 1;
            SetKneadingMachineToolsBlockade(switchMode == 1 || MainSpawnPoint.LockTransferContext);

            // Clicks on the container are allowed only outside running mode.
            if (MainSpawnPoint.spawn is Container container)
            {
                container.CanBeClicked = switchMode != 1;
            }

            MainSpawnPoint.IsLocked = switchMode == 1;
        }

        /// <summary>
        /// Applies the same block to the dummy under the tool parent and to the tool spawn point.
        /// </summary>
        private void SetKneadingMachineToolsBlockade(bool block)
        {
            var dummyMovable = toolParent.GetComponentInChildren<DummyMovable>();
            if (dummyMovable != null)
            {
                dummyMovable.cantPickup = block;
            }

            toolSpawnPoint.IsLocked = block;
        }

        private void OnSwitchOn()
        {            
            // Blending happens once, at turn-on. The countdown that follows keeps the switch
            // locked until the blend time has passed.
            GetVirtualProductParts();

            if (!string.IsNullOrEmpty(onActiveSound))
            {
                MasterAudio.PlaySound3DAtTransformAndForget(onActiveSound, transform);
            }
            
            Game.Services.GetService<BakingService>()?.KneadingMachineEvents
                ?.NotifyKneadingMachineTurnedOn(this);
            
            // A fresh run starts with the full blendingTime, while AfterLoad reuses the same
            // coroutine with only the remaining time.
            StartCoroutine(TimerToTurnOff(blendingTime));
        }

        private void HandleSwitchOnClick()
        {
            Game.Services.GetService<BakingService>()?.KneadingMachineEvents
                ?.NotifyKneadingMachineSwitchClicked(this);
        }

        private IEnumerator TimerToTurnOff(float waitTime)
        {
            sw.Lock();
            // Seeds the curve at the elapsed part of the blend. With a blendingTime of 10, a fresh
            // start gives 0 and a resume with 4 seconds left gives 6.
            mixStartTime = blendingTime - waitTime;
            leftBlendingTime = waitTime;
            // Counts down once per frame. leftBlendingTime is set to 0 afterwards because the last
            // step usually lands below zero.
            while (leftBlendingTime > 0)
            {
                leftBlendingTime -= Time.deltaTime;
                yield return null;
            }
            leftBlendingTime = 0;

            // After the wait, the switch is unlocked and its mode is stepped forward by one from
            // whatever mode it holds.
            sw.Unlock();
            sw.Mode = sw.Mode + 1;
        }

        private void SetLayerOnColliders(DummyMovable dummyMovable, string layerName)
        {
            for (var index = 0; index < dummyMovable.PhysicsController.colliders.Count; index++)
            {
                Collider c = dummyMovable.PhysicsController.colliders[index];
                // Every collider listed by the dummy's physics controller is moved to the named
                // layer.
                c.gameObject.layer = LayerMask.NameToLayer(layerName);
            }
        }

        [ContextMenu("Get BakingProductsStats list")]
        private void GetVirtualProductParts()
        {
            var container = MainSpawnPoint.spawn as KneadingMachineContainer;
            if (container != null)
            {
                Blend(container);
            }
        }

        protected void ClearContainerVirtualProducts(Container container)
        {
            container.ClearContaierFromFluid();
            container.virtualProductPartStats.Clear();
        }

        protected void DestroyContainerMovables(Container container, List<IMovable> movables)
        {
            // Walks backwards because the list can be container.movables itself, which
            // MovableDetached is called on, so the indices still to visit stay valid if detaching
            // removes entries.
            for (var index = movables.Count - 1; index >= 0; index--)
            {
                var movable = movables[index];

                // Skips entries that are null or whose game object is already gone.
                if (movable.IsNull() || movable.gameObject.IsNull()) continue;
                
                // Detaches a movable from the container before destroying it, but only if the
                // container still lists it.
                if (container.movables.Contains(movable))
                {
                    container.MovableDetached(movable);
                }

                Destroy(movable.gameObject);
            }
        }
        
        /// <summary>
        /// Turns the container contents into one result, chosen by the tool check, TryKnead and the
        /// binding-product minimum. A rejected tool leaves the contents as they are, dough replaces
        /// everything, and a semi-processed product is handed to the container. In any other case
        /// parts are blended into a fluid or mixed as loose products.
        /// </summary>
        private void Blend(KneadingMachineContainer container)
        {
            var bakingStats = container.GetConainerContentsBakingStats();

            // An attachment whose consistency range does not fit the contents is reported broken,
            // and the blend stops before any particle or content change. The countdown started at
            // turn-on still runs.
            if (!kneadingMachineTool.CanKneadWithAttachment(bakingStats))
            {
                Game.Services.GetService<BakingService>()?.KneadingMachineEvents
                    ?.NotifyKneadingMachineToolBroken(this);
                
                Debug.Log(
                    "Used wrong tool! Tool: " + kneadingMachineTool + "(" + kneadingMachineTool.LowerConsistencyCheck + "," + kneadingMachineTool.UpperConsistencyCheck + ")DoughConsistencyValu" +
                    DoughStats.CalculateConsistencyValue(bakingStats));
                return;
            }
            
            var kneadingMachineToolColor = DoughStats.CalculateColorValue(bakingStats);
            PlayBlendingParticle(kneadingMachineToolColor);

            // Read before TryKnead and reused below, since both dough and batter require the
            // minimum share of binding products.
            var isMinimumPercentageOfBindingProducts = bakingStats.IsMinimumPercentageOfBindingProducts();

            var kneadingResult = bakingStats.TryKnead();

            // Both operands are plain booleans, so the non-short-circuit & gives the same result
            // as &&.
            if (kneadingResult == KneadingResult.Dough & isMinimumPercentageOfBindingProducts)
            {
                // Dough replaces the whole contents. Virtual parts and physical movables are
                // removed before the dough is made from the stats at the container's spawn point.
                ClearContainerVirtualProducts(container);
                DestroyContainerMovables(container, container.movables);
                bakingStats.KneadDough(container.MainSpawnPoint).TransformScale(4, blendingTime);
                
                Game.Services.GetService<BakingService>()?.KneadingMachineEvents
                    ?.NotifyKneadingMachineDoughMade(this);
            }
            else if (kneadingResult == KneadingResult.SemiProcessedProduct)
            {
                // A semi-processed product also removes all movables and virtual parts before the
                // container receives the stats.
                DestroyContainerMovables(container, container.movables);
                ClearContainerVirtualProducts(container);
                container.HandleSemiProcessedProductCreation(bakingStats);
            }
            else
            {
                // With enough binding products the output is a fluid unless TryKnead gave a loose
                // product. Otherwise the configuration's blend evaluation decides, and only a
                // Liquid verdict makes a fluid.
                var outputFluid = isMinimumPercentageOfBindingProducts
                    ? kneadingResult != KneadingResult.LooseProduct
                    : Game.Configurations.Baking.Common.EvaluateBlendOutput(bakingStats) ==
                      KneadingResult.Liquid;

                // The container picks the parts to blend and reports which movables must be
                // destroyed with them.
                var aquiredParts = container.AquireProductsToBlend(outputFluid, out var movablesToDestroy);

                var destroyedOldProducts = aquiredParts.Count > 0;
                
                DestroyContainerMovables(container, movablesToDestroy);

                // A fluid is made only when some parts were acquired. With none, any remaining
                // parts are mixed as loose products and spices instead.
                if (destroyedOldProducts)
                {
                    ClearContainerVirtualProducts(container);

                    // Batter needs both a Batter result and the binding minimum. In every other
                    // case CreateFluid is passed false.
                    var outputBatter = kneadingResult == KneadingResult.Batter & isMinimumPercentageOfBindingProducts;
                    var fluid = aquiredParts.CreateFluid(outputBatter);
                    container.AddFluidToContainer(fluid, fluid.quantity, fluid.temperature);

                    if (outputBatter)
                    {
                        Game.Services.GetService<BakingService>()?.KneadingMachineEvents
                            ?.NotifyKneadingMachineBatterMade(this);
                    }
                }
                else if (container.Parts.Count > 0)
                {
                    // Union merges the physical part stats with the virtual ones and drops
                    // duplicates. The list is built before the virtual stats are cleared.
                    var aquiredProductParts = container.Parts.Select(part => part.stats)
                        .Union(container.virtualProductPartStats).ToList();

                    ClearContainerVirtualProducts(container);

                    aquiredProductParts.MixLooseProductsAndSpices();
                }
            }
        }

        private void PlayBlendingParticle(Color color)
        {
            if (MainSpawnPoint.spawn is KneadingMachineContainer container)
            {
                container.SetColorParticle(color);
                container.PlayKneadingParticle();
            }
        }

        public override ISavePack SaveYourself()
        {
            return new KneadingMachineStandSave().Set(this);
        }


        /// <summary>
        /// Persists the countdown and the rotation flag on top of the work stand save.
        /// </summary>
        public class KneadingMachineStandSave : WorkStandSave
        {
            public float leftBlendingTime;
            public bool canRotate;

            public override WorkStandSave Set(WorkStand stand)
            {
                base.Set(stand);
                var kneadingMachineStand = (KneadingMachineStand) stand;
                leftBlendingTime = kneadingMachineStand.leftBlendingTime;
                canRotate = kneadingMachineStand.canRotate;
                return this;
            }

            public override void AfterLoad()
            {
                base.AfterLoad();
                // The stand is found again by its saved id after loading.
                var kneadingMachineStand =
                    (KneadingMachineStand) Game.KitchenServices.Stands.GetWorkStand(id);
                if (kneadingMachineStand != null)
                {
                    // Only an unfinished blend restarts its timer. The timer relocks the switch
                    // and reseeds the rotation curve from the remaining time.
                    if (leftBlendingTime > 0)
                    {
                        kneadingMachineStand.leftBlendingTime = leftBlendingTime;
                        kneadingMachineStand.StartCoroutine(kneadingMachineStand.TimerToTurnOff(leftBlendingTime));
                    }

                    // Rotation is restored separately from the timer.
                    kneadingMachineStand.canRotate = canRotate;
                }
                else
                {
                    Debug.LogError("LOAD: Missing KneadingMachineStand " + id);
                }
            }
        }
    }
}
