/*
 * Kitchen countdown timer. While it is hovered, the player changes the time in steps with two
 * input actions. While counting, Update subtracts scaled frame time and turns a dial through
 * IRotableByInput with the remaining time. Reaching zero stops counting and raises OnEnd, and a
 * click raises LeftClicked and runs the context strategy with this object's context data. Awake
 * registers the timer for saving and in the kitchen object container, where its save pack finds it
 * by ID.
 */
using System;
using UnityEngine;

namespace CS.Timer
{
    public class TimerComponent : Clickable, ITimer, ISaveable
    {
        #region InputConfiguraion
        [SerializeField] private string key_rotateRight = "DLC_CC_tltp_knobright";
        [SerializeField] private string key_rotateLeft = "DLC_CC_tltp_knobleft";
        #endregion InputConfiguration

        public event Action OnEnd;
        public event Action LeftClicked;
        
        public int ID => _id;
        public bool IsCountingDown { get; private set; }
        public float RemainingTime
        {
            get => CurrentTime;
            // Any assignment of zero or less clamps to 0, clears IsCountingDown and raises OnEnd,
            // even if the timer had already stopped.
            private set
            {
                CurrentTime = value;
                
                if (CurrentTime <= 0)
                {
                    CurrentTime = 0;
                    IsCountingDown = false;
                    OnEnd?.Invoke();
                }
            }
        }

        [SerializeField]
        private float setStep;
        [SerializeField]
        private float maximumValue;
        [SerializeField]
        private bool loopSetValue;
        [SerializeField]
        private Transform objectToRotateOnCounting;
        [SerializeField]
        private ContextObjectData contextObjectData;
        
        [Header("SaveData")]
        [SerializeField]
        private int _id;

        /// <summary>
        /// Counting is switched on before the time is assigned. So ResetCounting(0) ends at once:
        /// the setter clears the flag and raises OnEnd.
        /// </summary>
        public void ResetCounting(float timeToSet)
        {
            IsCountingDown = true;
            RemainingTime = timeToSet;
            UpdateRotation();
        }
        public void StartCounting()
        {
            IsCountingDown = true;
        }

        #region UnityMethods

        public override void Awake()
        {
            base.Awake();
            Game.SaveLoadManager?.RegisterToSave(this);
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
            SetReferences();
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            base.OnHover(over, beforeClick, LookForRange);
        }

        public override void OnLeftClick()
        {
            if(!CanTrigger)
                return;
            
            LeftClicked?.Invoke();
            LanleTix.Singleton<ContextStrategyController>.Me.Execute(contextObjectData, contextObjectData);
        }

        /// <summary>
        /// Joystick and keyboard differ only in the action that lowers the time; the first action
        /// adds a step and the second removes one.
        /// </summary>
        public void HandleInput()
        {
            if (Game.Input.JoystickControl)
            {
                if (Game.Input.TimerMinutesUp.GetButtonDown(true, key_rotateLeft))
                    Set(true);
                else if (Game.Input.TimerSecondsUp.GetButtonDown(true, key_rotateRight))
                    Set(false);
            }
            else
            {
                if (Game.Input.TimerMinutesUp.GetButtonDown(true, key_rotateLeft))
                    Set(true);
                else if (Game.Input.SpecialAction.GetButtonDown(true, key_rotateRight))
                    Set(false);
            }
        }

        #endregion UnityMethods
        
        #region ISaveable

        public bool SaveInDefaultSave => false;
        public int SavePriority => 310;
        public virtual ISavePack SaveYourself()
        {
            return TimerComponentSave.Save(this);
        }
        
        #endregion ISaveable

        #region TimerComponent
        /// <summary>
        /// Clicks are ignored while the player holds a movable.
        /// </summary>
        protected bool CanTrigger => Player.Me.ActiveMovable == null;
        private IRotableByInput CurrentRotableByInput { get; set; }
        
        #endregion TimerComponent
        
        private void SetReferences()
        {
            CurrentRotableByInput = objectToRotateOnCounting?.GetComponent<IRotableByInput>();
        }
        
        protected virtual void Update()
        {
            // Input and the reset action are read only while this timer is hovered and no context
            // mode is active.
            if (Game.KitchenServices.KitchenInput.CurrentHovered == this && !LanleTix.Singleton<ContextStrategyController>.Me.IsCurrentContextMode)
            {
                HandleInput();

                if (Game.Input.WalkRun.GetButtonDown(true, "DLC_CC_UI_ovenreset"))
                    ResetCounting(0);
            }
            
            if (IsCountingDown)
            {
                // Time runs at frame time scaled by simTickTimeMod: at 0.5, one real second
                // removes half a second.
                RemainingTime -= Time.deltaTime * Game.KitchenServices.Stands.simTickTimeMod;
                UpdateRotation();
            }
        }

        protected virtual void OnDestroy()
        {
            Game.SaveLoadManager?.UnregisterFromSave(this);
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        }

        private float CurrentTime { get; set; }

        private void UpdateRotation()
        {
            // objectToRotateOnCounting must carry an IRotableByInput; otherwise the reference is
            // null and this throws.
            CurrentRotableByInput.SetRotationByInput(RemainingTime);
        }

        /// <summary>
        /// The step changes CurrentTime directly, and the bounds are then applied through the
        /// setter. Take step 30, maximum 300 and looping on. Going from 0 down by 30 first sets 0,
        /// which stops counting and raises OnEnd, then wraps to 300. Going from 300 up by 30 sets
        /// 300, then wraps to 0, which raises OnEnd. Without looping, the value just clamps to 0 or
        /// 300.
        /// </summary>
        protected virtual void Set(bool next)
        {
            CurrentTime += next ? setStep : -setStep;

            if (CurrentTime < 0)
            {
                RemainingTime = 0;
                RemainingTime = loopSetValue ? maximumValue : 0;
            }

            if (CurrentTime > maximumValue)
            {
                RemainingTime = maximumValue;
                RemainingTime = loopSetValue ? 0 : maximumValue;
            }
            
            UpdateRotation();
        }
    }
}
