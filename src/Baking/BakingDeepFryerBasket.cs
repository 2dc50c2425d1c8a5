/*
 * Models a deep fryer basket as two linked state machines, one for basket height and one for its
 * cover, driven by an activation switch and by clicks. Open raises the basket and then opens the
 * cover, while Close closes the cover and then lowers the basket. During either sequence the
 * switch is locked, and the transition flags make further Open or Close calls report interruption
 * straight away. Saves capture both states plus the dough slots, and a saved mid-transition state
 * is snapped to the nearest resting pose on load. A coroutine polls once per second to play frying
 * particles while the owner heater is on and filled, the basket is down and any slot holds a cake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;
using CS;

namespace Baking
{
    public class BakingDeepFryerBasket : Clickable, ISaveable
    {
        // public callbacks
        public event Action LeftClicked;

        // inspector references
        [SerializeField] int globalID = 0;
        [SerializeField] BakingDeepFryerBasketVisuals visualsController = null;
        [SerializeField] FrierHeater ownerFrierHeater = null;
        [SerializeField] Switch activationSwitch = null;
        /// <summary>
        /// Each record pairs a dough slot with the trigger volume that reports whether anything
        /// sits in it; list order decides which free slot is handed out first.
        /// </summary>
        [SerializeField] List<DoughSlotRecord> doughSlotCollection = null;

        // accesor
        public int GlobalID => globalID;

        // state flags
        public BasketCoverState CurrentBasketCoverState { get; private set; } = BasketCoverState.Unknown;
        /// <summary>
        /// Both states start as Unknown, which counts as neither opened nor up, so dough insertion
        /// is not valid until Start, ApplySave or a finished transition sets a resting state.
        /// </summary>
        public BasketState CurrentBasketState { get; private set; } = BasketState.Unknown;

        // interface constraint
        public bool SaveInDefaultSave => true;
        public int SavePriority => 0;

        // derived states
        public bool IsValidForDoughInsertion => IsCoverOpened && IsBasketUp;
        public bool IsCoverOpened => CurrentBasketCoverState == BasketCoverState.Opened;
        public bool IsBasketUp => CurrentBasketState == BasketState.Up;
        /// <summary>
        /// These transition flags are what Open and Close check to refuse starting a new sequence
        /// while one is still animating.
        /// </summary>
        public bool IsInCoverTransition => CurrentBasketCoverState == BasketCoverState.Closing || CurrentBasketCoverState == BasketCoverState.Opening;
        public bool IsInBasketTransition => CurrentBasketState == BasketState.MovingDown || CurrentBasketState == BasketState.MovingUp;

        /// <summary>
        /// A save taken mid-animation keeps the moving state as is; ApplySave later resolves it to
        /// a resting pose.
        /// </summary>
        public ISavePack SaveYourself() => new BakingDeepFryerBasketSave(CurrentBasketState, CurrentBasketCoverState, globalID, GetAllDoughSlots());

        public override void Awake()
        {
            base.Awake();
            // Registration here is paired with the unregister in OnDestroy, so the basket is only
            // saved while it exists.
            Game.SaveLoadManager.RegisterToSave(this);
        }

        /// <summary>
        /// Routes the click as a context action: the basket is always the target, and the source is
        /// the player's held movable, or null when nothing is held.
        /// </summary>
        public override void OnLeftClick()
        {
            // The event fires before routing, whether or not the player holds anything.
            LeftClicked?.Invoke();
            ContextObjectData toObjectData = gameObject.GetComponent<ContextObjectData>();

            if (Player.Me.ActiveMovable == null )
            {
                Singleton<ContextStrategyController>.Me.Execute(fromObject: null, toObject: toObjectData);
                return;
            }
            ContextObjectData fromObjectData = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();

            Singleton<ContextStrategyController>.Me.Execute(fromObject: fromObjectData, toObject: toObjectData);
        }

        #region -- interface --

        /// <summary>
        /// Closes the cover first and then lowers the basket, calling finishedCallback once it is
        /// down. If any transition is running, it calls interruptedCallback at once. If the cover
        /// is not Opened (Closed or Unknown), it calls finishedCallback immediately without moving
        /// anything.
        /// </summary>
        public void Close(System.Action finishedCallback, System.Action interruptedCallback)
        {
            if (IsInBasketTransition || IsInCoverTransition)
            {
                interruptedCallback?.Invoke();
                return;
            }

            if (!IsCoverOpened)
            {
                finishedCallback?.Invoke();
                return;
            }

            // The state is set to Closing before the animation starts, so any call arriving during
            // it sees a transition and is refused.
            CurrentBasketCoverState = BasketCoverState.Closing;

            // The switch stays locked until the sequence either finishes or breaks, and both paths
            // unlock it.
            activationSwitch.Lock();

            visualsController.PlayCoverClose(onFinishedCallback: () =>
            {
                CurrentBasketCoverState = BasketCoverState.Closed;

                // Lowering starts only after the cover reports closed, so the basket goes down
                // with the cover shut.
                CurrentBasketState = BasketState.MovingDown;

                visualsController.PlayMoveDown(onFinishedCallback: () =>
                {
                    CurrentBasketState = BasketState.Down;
                    activationSwitch.Unlock();
                    finishedCallback?.Invoke();
                });
            }, onBreakCallback:
            () =>
            {
                // A broken cover animation is treated as the cover still being fully open; the
                // basket never moved, so the pose stays Up and Opened.
                CurrentBasketCoverState = BasketCoverState.Opened;
                activationSwitch.Unlock();
                interruptedCallback?.Invoke();
            });
        }

        /// <summary>
        /// Raises the basket first and then opens the cover. No break callback is passed to either
        /// animation, so interruptedCallback is used only for the early transition check.
        /// </summary>
        public void Open(System.Action finishedCallback, System.Action interruptedCallback)
        {
            if (IsInBasketTransition || IsInCoverTransition)
            {
                interruptedCallback?.Invoke();
                return;
            }

            if (IsCoverOpened == true)
            {
                finishedCallback?.Invoke();
                return;
            }

            // MovingUp is set before animating, so overlapping calls see a transition and report
            // interruption.
            CurrentBasketState = BasketState.MovingUp;

            activationSwitch.Lock();

            visualsController.PlayMoveUp(onFinishedCallback: () =>
            {
                CurrentBasketState = BasketState.Up;

                CurrentBasketCoverState = BasketCoverState.Opening;

                visualsController.PlayCoverOpen(onFinishedCallback: () =>
                {
                    CurrentBasketCoverState = BasketCoverState.Opened;
                    activationSwitch.Unlock();
                    finishedCallback?.Invoke();
                });
            });
        }
        
        /// <summary>
        /// Chooses by cover state alone: Opened closes, and anything else goes to Open. A
        /// mid-transition state also goes to Open, which then reports the interruption itself.
        /// </summary>
        public void Toggle(System.Action finishedCallback, System.Action interruptedCallback)
        {
            if(IsCoverOpened == true)
            {
                Close(finishedCallback, interruptedCallback);
                return;
            }

            Open(finishedCallback, interruptedCallback);
        }

        #endregion

        #region -- logic --
        /// <summary>
        /// Returns the first slot in list order that has no cake and an empty trigger, or null when
        /// every slot fails. Checking the trigger too skips slots that hold no cake but are
        /// physically occupied.
        /// </summary>
        public BakingFormDoughSlot GetEmptyFillAvailableDoughSlot()
        {
            foreach (DoughSlotRecord doughSlotRecord in doughSlotCollection)
            {
                if (doughSlotRecord.DoughSlot.CurrentCake == null && doughSlotRecord.DoughSlotTrigger.IsAnythingIn == false)
                {
                    return doughSlotRecord.DoughSlot;
                }
            }
            return null;
        }

        /// <summary>
        /// Used by the frying coroutine; one cake in any slot is enough to count as frying.
        /// </summary>
        public bool HasCakeInAnySlot()
        {
            foreach (DoughSlotRecord doughSlotRecord in doughSlotCollection)
            {
                if (doughSlotRecord.DoughSlot.CurrentCake != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new list on each call, in the same order as the inspector list.
        /// </summary>
        public List<BakingFormDoughSlot> GetAllDoughSlots()
        {
            var result = new List<BakingFormDoughSlot>();
            doughSlotCollection.ForEach(element => result.Add(element.DoughSlot));

            return result;
        }
        #endregion

        /// <summary>
        /// Restores both states and then snaps transitions to resting poses. For example, cover
        /// Closed with basket MovingDown becomes Closed/Down, and cover Opening becomes Up/Opened.
        /// The closing check runs first, so a save mixing a closing and an opening state resolves
        /// to down.
        /// </summary>
        public void ApplySave(BakingDeepFryerBasketSave basketSave)
        {
            CurrentBasketState = basketSave.basketState;
            CurrentBasketCoverState = basketSave.basketCoverState;

            if (CurrentBasketCoverState == BasketCoverState.Closing || CurrentBasketState == BasketState.MovingDown)
            {
                CurrentBasketCoverState = BasketCoverState.Closed;
                CurrentBasketState = BasketState.Down;
            }
            else if (CurrentBasketCoverState == BasketCoverState.Opening || CurrentBasketState == BasketState.MovingUp)
            {
                CurrentBasketState = BasketState.Up;
                CurrentBasketCoverState = BasketCoverState.Opened;
            }

            // Transforms are set directly rather than animated, so the loaded pose appears
            // immediately.
            visualsController.SetTransforms(CurrentBasketState, CurrentBasketCoverState);
            foreach(var element in doughSlotCollection)
            {
                // Slot saves are matched by slot ID, not by position; a slot with no matching save
                // keeps its current contents.
                BakingFormDoughSlotSave slotSave = basketSave.bakingFormDoughSlotSaves.Find(save => save.bakingFormDoughSlotID == element.DoughSlot.ID);
                if(slotSave != null)
                    element.DoughSlot.ApplySave(slotSave);
            }
        }

        #region -- mono callbacks --
        /// <summary>
        /// Sets per-slot flags, registers the basket, hooks the switch and forces a raised, open
        /// pose before starting the particle polling.
        /// </summary>
        protected virtual void Start()
        {
            doughSlotCollection.ForEach(element =>
            {
                element.DoughSlot.AllowPickToContainer = true;
            });

            // Insertion is blocked on every slot here, and nothing in this class clears the flag.
            doughSlotCollection.ForEach(element =>
            {
                element.DoughSlot.DoughInsertionBlocked = true;
            });

            Game.KitchenServices?.ObjectContainer?.RegisterObject<BakingDeepFryerBasket>(this);
            activationSwitch.OnSwitchOn += HandleOnSwitchOn;
            activationSwitch.OnSwitchOff += HandleOnSwitchOff;

            // Every basket starts raised with the cover open, matching the transforms applied just
            // below.
            CurrentBasketState = BasketState.Up;
            CurrentBasketCoverState = BasketCoverState.Opened;

            visualsController.SetTransforms(CurrentBasketState, CurrentBasketCoverState);

            StartCoroutine(VisualsUpdateCoroutine());
        }

        protected virtual void OnDestroy()
        {
            // Mirrors the registrations made in Start and Awake and the switch subscriptions.
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject<BakingDeepFryerBasket>(this);
            Game.SaveLoadManager.UnregisterFromSave(this);
            activationSwitch.OnSwitchOn -= HandleOnSwitchOn;
            activationSwitch.OnSwitchOff -= HandleOnSwitchOff;
        }

        /// <summary>
        /// Switching on closes and lowers the basket; null callbacks mean the outcome, including an
        /// interruption, is ignored.
        /// </summary>
        private void HandleOnSwitchOn()
        {
            Close(null, null);
        }

        /// <summary>
        /// Switching off raises the basket and opens the cover, also ignoring the outcome.
        /// </summary>
        private void HandleOnSwitchOff()
        {
            Open(null, null);
        }

        /// <summary>
        /// Uses real time, so the one-second poll is not affected by Time.timeScale; particles can
        /// lag state changes by up to a second.
        /// </summary>
        private IEnumerator VisualsUpdateCoroutine()
        {
            // The loop never exits by itself and runs until Unity stops the coroutine along with
            // the object.
            while (true)
            {
                // update VFX
                if (ownerFrierHeater.IsOn && ownerFrierHeater.IsFilled && CurrentBasketState == BasketState.Down && HasCakeInAnySlot())
                {
                    visualsController.PlayFryingParticles();
                }
                else
                {
                    visualsController.StopFryingParticles();
                }

                yield return new WaitForSecondsRealtime(1f);
            }
        }
        #endregion

        #region -- auxiliary --
        /// <summary>
        /// Unknown appears only before Start or a load has set a real state.
        /// </summary>
        public enum BasketState
        {
            Unknown,
            Up,
            MovingUp,
            Down,
            MovingDown
        }

        public enum BasketCoverState
        {
            Unknown,
            Opened,
            Opening,
            Closed,
            Closing
        }

        /// <summary>
        /// Serializable so the pairs can be edited in the inspector list.
        /// </summary>
        [Serializable]
        class DoughSlotRecord
        {
            [SerializeField] private BakingFormDoughSlot doughSlot;
            [SerializeField] private BakingDeepFryerBasketSlotTrigger doughSlotTrigger;

            public BakingFormDoughSlot DoughSlot => doughSlot;
            public BakingDeepFryerBasketSlotTrigger DoughSlotTrigger => doughSlotTrigger;
        }

        #endregion
    }
}
