/*
 * Runs the oven mode that starts when an oven spot raises its decoration trigger. HandleOvenStart
 * takes the peel from the player's hand, tweens it to a default pose and has the camera component
 * focus on that spot. While the linked stand is locked, Update sends input through exit, spot
 * change and pizza move in that order, and the first handler that returns true ends input handling
 * for that frame. Putting a pizza in or taking one out tweens the peel to the spot, runs the peel
 * animation, and then updates spot registration, CurrentPizza and the UI, with InputBlocked held
 * until the tweens finish. Exiting gives the peel back to the player after a player lock, and
 * incineration is passed to the sibling component with input blocked while it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using DG.Tweening;
using static Game;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pizza
{
    public class PizzaOvenFlowManager : MonoBehaviour
    {
        public event Action FlowStarted;

        [SerializeField] private Transform defaultPizzaPeelTransform;
        [SerializeField] private PizzaOvenHologram pizzaOvenHologram;
        [SerializeField] private PizzaOvenStand pizzaOvenStand;
        [SerializeField] private PizzaInOvenUI pizzaInOvenUI;
        
        [SerializeField] private List<PizzaOvenSpot> ovenSpots = new List<PizzaOvenSpot>();

        private PizzaOvenIncinerationComponent incinerationComponent;

        private PizzaOvenCameraComponent cameraManager;

        private PizzaPeel pizzaPeel;
        public PizzaPeel PizzaPeel => pizzaPeel;

        public event Action<PizzaPeel> PizzaPeelMovedToPlayerHand;
        public event Action<PizzaBase> PizzaAddedToFurnance;
        public event Action<PizzaBase> PizzaRemovedFromFurnance;
        
        
        public bool AnyPizzaInOven => ovenSpots.Any(spot => spot.CurrentPizza != null);
        /// <summary>
        /// The null-conditional chain counts a pizza that has no heat component as not burned.
        /// </summary>
        public bool AnyPizzaInOvenIsBurned => AnyPizzaInOven && ovenSpots.Any(spot => spot.CurrentPizza?.PizzaHeatTakerComponent?.IsBurned ?? false);
        public bool AnyFreeSpot => ovenSpots.Any(s => s.CurrentPizza == null);

        public bool InputBlocked { get; set; } = false;

        /// <summary>
        /// This is false when the GameObject has no incineration component, so a missing component
        /// never blocks interaction.
        /// </summary>
        public bool InteractionBlockedDueToTrash => incinerationComponent?.IncinerationIsNeeded ?? false;
        
        public IReadOnlyList<PizzaOvenSpot> PizzaSpots => ovenSpots;

        public PizzaOvenIncinerationComponent IncinerationComponent => incinerationComponent;


        /// <summary>
        /// GetComponent can return null here, so the members that use incinerationComponent check
        /// it first.
        /// </summary>
        private void Awake()
        {
            incinerationComponent = GetComponent<PizzaOvenIncinerationComponent>();
        }
        
        /// <summary>
        /// The camera component is created here, and Update reads it without a null check; Unity
        /// runs Start before the first Update.
        /// </summary>
        private void Start()
        {
            cameraManager = new PizzaOvenCameraComponent();
            pizzaOvenHologram.SetHologram();
            cameraManager.Init(GetComponent<Stand>(), ovenSpots);
            cameraManager.OnViewChange += HandleViewChange;
            cameraManager.OnBeforeViewChange += HandleBeforeViewChange;
            cameraManager.OnMoveBetweenPizzas += HandlePizzasSwitch;

            // Each spot's decoration trigger starts the oven flow for that spot.
            foreach (var spot in ovenSpots)
            {
                spot.OnTriggerDecoration += HandleOvenStart;
            }
        }
        
        public void ShowInteractionBlockingObjects()
        {
            if (incinerationComponent != null)
            {
                // Pizzas in spots and the items the player holds are left out, so only stray
                // objects flash red; the outline is hidden after 1.3 seconds.
                var blockers = incinerationComponent.GetBlockingMovables(PrepareIncinerationIgnoredObjects());
                foreach (var movable in blockers)
                {
                    if (movable is Clickable c)
                    {
                        c.ShowRedOutline();
                        c.HideOutlineAfterTime(1.3f);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the first spot, in list order, that meets the camera component's condition for
        /// this peel, or null if none does.
        /// </summary>
        public PizzaOvenSpot TryFindCorrectSpot(PizzaPeel _pizzaPeel)
        {
            foreach (var spot in ovenSpots)
            {
                if(cameraManager.OvenSpotCondition(spot, _pizzaPeel))
                    return spot;
            }

            return null;
        }

        /// <summary>
        /// Returns one entry per spot, in list order; the bool is true when the spot holds a pizza.
        /// </summary>
        public List<(bool, PizzaBase)> GetPizzas()
        {
            var list = new List<(bool, PizzaBase)>();
            for (int i = 0; i < ovenSpots.Count; i++)
            {
                list.Add((ovenSpots[i].CurrentPizza != null, ovenSpots[i].CurrentPizza));
            }
            return list;
        }
        
        private void HandlePizzasSwitch()
        {
            GUIKitchen.Me.WorldSpaceVirtualCursor.ResetToCenter();
            pizzaInOvenUI.SetPizzaSpotAsActive(cameraManager.CurrentSpotIndex);
        }
        
        /// <summary>
        /// The cursor is hidden before the view changes; HandleViewChange shows it again through
        /// InitPizzaView.
        /// </summary>
        private void HandleBeforeViewChange(bool exitBemarsView)
        {
            RemoveWorldCursor();
        }
        
        private void HandleViewChange()
        {
            InitPizzaView();
        }


        /// <summary>
        /// Precondition: the player holds a PizzaPeel. Both callers raise the trigger only in that
        /// case: PizzaOvenSpot.CanInteract and PizzaOvenStand.OnLeftClick. Clicks are disabled
        /// before the peel leaves the hand.
        /// </summary>
        private void HandleOvenStart(PizzaOvenSpot ovenSpot)
        {
            Game.KitchenServices.KitchenInput.DisableClick();
            DeattachPizzaPeel();
            SetPizzaPeelPosition(defaultPizzaPeelTransform);
            cameraManager.ResetCameraView(ovenSpot, pizzaInOvenUI.SetPizzaSpotAsActive);
            pizzaInOvenUI.Show(pizzaOvenStand, cameraManager.CurrentSpotIndex);
            FlowStarted?.Invoke();
        }
        
        /// <summary>
        /// The peel becomes kinematic and stops using gravity, so the DOTween moves drive it and
        /// physics does not.
        /// </summary>
        private void DeattachPizzaPeel()
        {
            pizzaPeel = Player.Me.ActiveMovable as PizzaPeel;
            Player.Me.HandSpawnPoint.UnregisterMovable(pizzaPeel);
            pizzaPeel.PhysicsController.MoveRigidbody.isKinematic = true;
            pizzaPeel.PhysicsController.MoveRigidbody.useGravity = false;
        }

        /// <summary>
        /// Physics is restored before PizzaPeelMovedToPlayerHand is raised. The field is then
        /// cleared, so the null checks in HandlePizzaMove skip any later clicks.
        /// </summary>
        private void AttachPizzaPeel()
        {
            pizzaPeel.PhysicsController.MoveRigidbody.isKinematic = false;
            pizzaPeel.PhysicsController.MoveRigidbody.useGravity = true;
            PizzaPeelMovedToPlayerHand?.Invoke(pizzaPeel);
            pizzaPeel = null;
        }

        /// <summary>
        /// The move and the rotate are joined, so both run together over time; onComplete runs
        /// once, after both finish. The default is 0.4 seconds.
        /// </summary>
        private void SetPizzaPeelPosition(Transform _transform, float time = 0.4f, Action onComplete = null)
        {
            Sequence s = DOTween.Sequence();
            s.Append(pizzaPeel.transform.DOMove(_transform.position, time)).Join(pizzaPeel.transform.DORotate(_transform.rotation.eulerAngles, time)).OnComplete(() => { onComplete?.Invoke(); });
            s.Play();
        }
        
        private void Update()
        {
            // Input is handled only when the linked stand is the one that is locked and it has
            // finished locking.
            if (cameraManager.CorelatedStand != null && Stand.LockedStand == cameraManager.CorelatedStand && !cameraManager.CorelatedStand.locking)
            {
                HandleOvenInput();
            }
        }

        /// <summary>
        /// Priority order: exit first, then spot change, then pizza move. The later steps run only
        /// when the earlier ones return false.
        /// </summary>
        private void HandleOvenInput()
        {
            if(InputBlocked)
                return;
            if (!HandleOvenExit())
            {
                if (!HandleSpotChange())
                {
                    HandlePizzaMove();
                }
            }
        }

        private bool HandleSpotChange()
        {
            // Because of short-circuiting, camera movement is tried only when a spot change is
            // allowed.
            return CanChangeSpot() && cameraManager.HandleCameraMovement();
        }

        private bool CanChangeSpot()
        {
            return cameraManager?.CanChangeSpot(PizzaPeel) ?? false;
        }

        /// <summary>
        /// The list holds each spot's CurrentPizza (null for empty spots) and the held movable. It
        /// also holds either everything in the active container, recursively, or the held peel's
        /// attached movable.
        /// </summary>
        private List<IMovable> PrepareIncinerationIgnoredObjects()
        {
            var toIgnore = new List<IMovable>();
            ovenSpots.ForEach(spot =>
            {
                toIgnore.Add(spot.CurrentPizza);
            });
            if (Player.Me?.ActiveMovable != null)
            {
                toIgnore.Add(Player.Me.ActiveMovable);
                
                if (Player.Me.ActiveContainer != null)
                {
                    Player.Me.ActiveContainer.MovablesRecursive.ForEach(movable =>
                    {
                        toIgnore.Add(movable);
                    });
                }
                else if (Player.Me.ActiveMovable is PizzaPeel peel)
                {
                    if (peel.AttachedMovable != null)
                    {
                        toIgnore.Add(peel.AttachedMovable);
                    }
                }
            }

            return toIgnore;
        }

        /// <summary>
        /// Returns true when a process is requested. InputBlocked is set here and cleared in the
        /// completion callback.
        /// </summary>
        public bool HandleIncineration(Action onComplete = null)
        {
            if (incinerationComponent != null && !incinerationComponent.IncinerationInProgress)
            {
                InputBlocked = true;
                incinerationComponent?.StartIncinerationProcess(PrepareIncinerationIgnoredObjects(), () =>
                {
                    InputBlocked = false;
                    onComplete?.Invoke();
                }, () =>
                {
                    // This is the mid-process callback, which runs after the destruction pass.
                    // Each spot unregisters its pizza, removes it from ActionsManager and resets
                    // its trigger.
                    ovenSpots.ForEach(spot =>
                    {
                        var pizza = spot.CurrentPizza;
                        if (pizza != null)
                        {
                            spot.UnregisterMovable(pizza);
                            ActionsManager.Me.Remove(pizza);
                        }
                        spot.ResetTrigger();
                    });
                });
                return true;
            }

            return false;
        }

        /// <summary>
        /// On right click, this hides the current spot's outline or hologram, the cursor and the
        /// UI. After a 0.7 second player lock, the player picks the peel back up and clicks are
        /// restored. Returns true so nothing else runs that frame.
        /// </summary>
        private bool HandleOvenExit()
        {
            if (Game.Input.RightClick.GetButtonDown(true, "DLC_Pizza_exit_oven"))
            {
                var currentPizzaSpot = GetCurrentOvenSpot();
                if (currentPizzaSpot.CurrentPizza != null)
                {
                    currentPizzaSpot.CurrentPizza.ShowOutline(false, false);
                }
                else
                {
                    pizzaOvenHologram.TriggerHologram(false, currentPizzaSpot.transform.position);
                }
                RemoveWorldCursor();

                pizzaInOvenUI.Hide(pizzaOvenStand);

                Player.Me?.Lock(() =>
                {
                    ActionsManager.Me.Pick(pizzaPeel, () =>
                    {
                        AttachPizzaPeel();
                    });
                    Game.KitchenServices.KitchenInput.RestoreClick(true);
                }, 0.7f);
                return true;
            }

            return false;
        }

        /// <summary>
        /// An empty spot shows the hologram and places a pizza on left click. An occupied spot
        /// outlines its pizza and picks it up on left click. Both branches return true once the
        /// click is read, even if the peel's state stops the action.
        /// </summary>
        private bool HandlePizzaMove()
        {
            var ovenSpot = GetCurrentOvenSpot();
            if (ovenSpot.CurrentPizza == null)
            {
                pizzaOvenHologram.TriggerHologram(true, ovenSpot.transform.position);

                if (Game.Input.LeftClick.GetButtonDown(true, "pizza_put"))
                {
                    if (pizzaPeel != null && pizzaPeel.AttachedPizza != null)
                    {
                        // InputBlocked stays set until the peel's return tween ends, in
                        // PutDownPizza's second callback.
                        InputBlocked = true;
                        var pizzaOnPeel = pizzaPeel.AttachedPizza;
                        pizzaOnPeel.ToggleColliders(true);
                        SetPizzaPeelPosition(ovenSpot.PizzaPeelStartAnimationPosition.transform, 0.4f, (() =>
                        {
                            pizzaPeel.PutDownPizza(pizzaOnPeel, () =>
                            {
                                // (no comment)
                                PizzaPeel.UnattachPizzaFromPeel();
                                // Registration is skipped if the spot was filled during the
                                // animation.
                                if (ovenSpot.spawn == null)
                                {
                                    ovenSpot.RegisterMovable(pizzaOnPeel);
                                }
                                PizzaAddedToFurnance?.Invoke(pizzaOnPeel);
                                pizzaInOvenUI.Show(pizzaOvenStand, cameraManager.CurrentSpotIndex);
                                // CurrentPizza is set directly, so it points at the placed pizza
                                // even when registration was skipped.
                                ovenSpot.CurrentPizza = pizzaOnPeel;
                                pizzaOnPeel.ParentPizzaTableSpawnPoint = ovenSpot;
                                pizzaOvenHologram.TriggerHologram(false, Vector3.zero);
                            }, () =>
                            {
                                foreach (var pizzaCollider in pizzaOnPeel.PhysicsController.colliders)
                                {
                                    // The placed pizza's colliders go to the "InMove" layer while
                                    // the peel goes back to its default pose.
                                    pizzaCollider.gameObject.layer = LayerMask.NameToLayer("InMove");
                                }
                                pizzaOnPeel.SetRigidbody(true);
                                SetPizzaPeelPosition(defaultPizzaPeelTransform);
                                InputBlocked = false;
                            });
                        }));
                    }
                    return true;
                }

                return false;
            }

            ovenSpot.CurrentPizza.ShowOutline(true, false);

            if (Game.Input.LeftClick.GetButtonDown(true, "tut_pickup"))
            {
                ovenSpot.CurrentPizza.ShowOutline(false, false);

                // A pickup happens only when the peel is empty. Otherwise the click is still used
                // up but nothing moves.
                if (pizzaPeel != null && pizzaPeel.AttachedPizza == null)
                {
                    InputBlocked = true;
                    SetPizzaPeelPosition(ovenSpot.PizzaPeelStartAnimationPosition.transform, 0.4f, (() =>
                    {
                        var pizzaOnOvenSpot = ovenSpot.CurrentPizza;
                        pizzaPeel.PickUpPizza(pizzaOnOvenSpot, () =>
                        {
                            // Unregistering raises PizzaOvenSpot.RemovePizza, which already clears
                            // CurrentPizza and raises PizzaDetached. The spot's pizza is saved in
                            // pizzaOnOvenSpot first, so the later lines still have it.
                            ovenSpot.UnregisterMovable(ovenSpot.CurrentPizza);
                            PizzaRemovedFromFurnance?.Invoke(pizzaOnOvenSpot);
                            pizzaInOvenUI.Show(pizzaOvenStand, cameraManager.CurrentSpotIndex);
                            ovenSpot.CurrentPizza = null;
                            pizzaOnOvenSpot.ParentPizzaTableSpawnPoint = null;
                            pizzaPeel.AttachPizzaToPeel(pizzaOnOvenSpot);
                        }, () =>
                        {
                            SetPizzaPeelPosition(defaultPizzaPeelTransform, 0.4f, (() =>
                            {
                                // Only after the peel is back in its default pose do the carried
                                // pizza's colliders move to the "Ingredient" layer.
                                foreach (var pizzaColldier in pizzaPeel.AttachedPizza.PhysicsController.colliders)
                                {
                                    pizzaColldier.gameObject.layer = LayerMask.NameToLayer("Ingredient");
                                }

                                pizzaPeel.AttachedPizza.SetRigidbody(true);
                                pizzaOnOvenSpot.ToggleColliders(false);
                                InputBlocked = false;
                            }));
                        });
                    }));
                }
                
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// The cursor's bounds come from the current screen resolution, and the fake flag is passed
        /// on as given.
        /// </summary>
        private void InitializeCursor(bool fake)
        {
            GUIKitchen.Me.WorldSpaceVirtualCursor.Init(null, () =>
            {
                return new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
            }, fake: fake);
            GUIKitchen.Me.WorldSpaceVirtualCursor.ResetToCenter();
            GUIKitchen.Me.WorldSpaceVirtualCursor.Show();
        }

        
        private void InitPizzaView()
        {
            InitializeCursor(true);
        }
        
        private void RemoveWorldCursor()
        {
            GUIKitchen.Me.WorldSpaceVirtualCursor.Hide();
        }

        private PizzaOvenSpot GetCurrentOvenSpot()
        {
            // This assumes the camera component's index is within range of ovenSpots.
            return ovenSpots[cameraManager.CurrentSpotIndex];
        }
    }
}
