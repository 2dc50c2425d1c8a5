/*
 * Tracks which decoration phase is active and raises OnDecorationPhaseChange with the old and new
 * phase only when the value actually changes. While ContextStrategyController has a context
 * relation, entering strategies sets the phase from the source tool and destination decorable, and
 * exiting resets it to None. When there is no relation, a per-frame coroutine derives the phase
 * from the hovered object and the held tool. Initialize subscribes and starts the coroutine, and
 * Deinitialize reverses both.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Baking
{
    public sealed class CakeDecorationPhasesManager : Initialization.IInitializable
    {
        public event Action<DecorationPhase, DecorationPhase> OnDecorationPhaseChange;

        public DecorationPhase CurrentActiveDecorationPhase
        {
            get
            {
                return this.currentActiveDecorationPhase;
            }
            // The new value is stored before handlers run, so they read it through the property.
            // Setting the same phase again raises nothing.
            private set
            {
                DecorationPhase beforeActiveDecorationPhase = this.currentActiveDecorationPhase;
                bool notify = beforeActiveDecorationPhase != value;
                this.currentActiveDecorationPhase = value;
                if (notify)
                {
                    Action<DecorationPhase, DecorationPhase> onDecorationPhaseChange = this.OnDecorationPhaseChange;
                    if (onDecorationPhaseChange == null)
                    {
                        return;
                    }
                    onDecorationPhaseChange(beforeActiveDecorationPhase, this.currentActiveDecorationPhase);
                }
            }
        }

        public bool Initialized { get; private set; }

        /// <summary>
        /// The callback is invoked synchronously, after Initialized is already true.
        /// </summary>
        public void Initialize(Action initialized)
        {
            LanleTix.Singleton<ContextStrategyController>.Me.OnBeforeEnterStrategies += this.ContextControllerOnBeforeEnterStrategies;
            LanleTix.Singleton<ContextStrategyController>.Me.OnAfterExitStrategies += this.ContextControllerOnAfterExitStrategies;
            this.updateRoutineHandler = Game.Coroutines.StartCoroutine(this.UpdateRoutine());
            this.Initialized = true;
            if (initialized != null)
            {
                initialized();
            }
        }

        public void Deinitialize()
        {
            if (LanleTix.Singleton<ContextStrategyController>.Me != null)
            {
                LanleTix.Singleton<ContextStrategyController>.Me.OnBeforeEnterStrategies -= this.ContextControllerOnBeforeEnterStrategies;
                LanleTix.Singleton<ContextStrategyController>.Me.OnAfterExitStrategies -= this.ContextControllerOnAfterExitStrategies;
            }
            // The coroutine is stopped only if Initialize started it.
            if (this.updateRoutineHandler != null)
            {
                Game.Coroutines.StopCoroutine(this.updateRoutineHandler);
            }
            this.Initialized = false;
        }

        private void ContextControllerOnBeforeEnterStrategies(ContextObjectData srcObject, ContextObjectData destObject)
        {
            this.CurrentActiveDecorationPhase = this.ActiveDecorationPhaseByContext(srcObject, destObject);
        }

        private void ContextControllerOnAfterExitStrategies(ContextObjectData srcObject, ContextObjectData destObject)
        {
            this.CurrentActiveDecorationPhase = DecorationPhase.None;
        }

        /// <summary>
        /// Runs once per frame for as long as the manager is initialized. An exception is logged
        /// and the loop carries on, so one failing Update does not end the coroutine.
        /// </summary>
        private IEnumerator UpdateRoutine()
        {
            for (; ; )
            {
                try
                {
                    this.Update();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message + "\n" + ex.StackTrace);
                }
                yield return null;
            }
        }

        /// <summary>
        /// Hover only drives the phase while no context relation is active. Otherwise the strategy
        /// events own it.
        /// </summary>
        private void Update()
        {
            if (LanleTix.Singleton<ContextStrategyController>.Me.CurrentContextRelation == null)
            {
                this.CurrentActiveDecorationPhase = this.ActiveDecorationPhaseByCurrentHovered();
            }
        }

        /// <summary>
        /// True if either the context pair or the current hover and held tool would give a phase
        /// other than None.
        /// </summary>
        public bool IsActiveDecorationPhase(ContextObjectData srcObject, ContextObjectData destObject)
        {
            DecorationPhase tContext = this.ActiveDecorationPhaseByContext(srcObject, destObject);
            DecorationPhase tHovered = this.ActiveDecorationPhaseByCurrentHovered();
            return tContext != DecorationPhase.None || tHovered != DecorationPhase.None;
        }

        /// <summary>
        /// Returns the source tool's phase only when the source has a decoration tool, the
        /// destination has a decorable, and the pair's context is the controller's current
        /// relation. All other cases return None.
        /// </summary>
        public DecorationPhase ActiveDecorationPhaseByContext(ContextObjectData srcObject, ContextObjectData destObject)
        {
            IDecorationTool tool = ((Component)srcObject)?.GetComponent<IDecorationTool>();
            IDecorable area = ((Component)destObject)?.GetComponent<IDecorable>();
            if (tool == null || area == null)
            {
                return DecorationPhase.None;
            }
            ContextObjects contextObjects = LanleTix.Singleton<ContextStrategyController>.Me.GetContext(srcObject, destObject);
            ContextObjects lhsKitchenObjects = LanleTix.Singleton<ContextStrategyController>.Me.CurrentContextRelation;
            if (contextObjects == null || lhsKitchenObjects == null)
            {
                return DecorationPhase.None;
            }
            if (contextObjects == lhsKitchenObjects)
            {
                return tool.AssignDecorationPhase;
            }
            return DecorationPhase.None;
        }

        public DecorationPhase ActiveDecorationPhaseByCurrentHovered()
        {
            Clickable current = Game.KitchenServices.KitchenInput.CurrentHovered;
            CakeCovering covering;
            // Hovering a cake covering counts as hovering its owner cake.
            if ((covering = (current as CakeCovering)) != null)
            {
                current = covering.OwnerCake;
            }
            IDecorationTool tool = Player.Me.ActiveMovable as IDecorationTool;
            IDecorable area = current as IDecorable;
            // The cached decorable is refreshed only when the hovered object changes to a
            // decorable one. It is not cleared when the hover moves to something else.
            if (this.PreviousHoveredClickable != current && area != null && current != null)
            {
                this.CurrentHoveredDecorable = current.GetComponentInParent<IDecorable>();
            }
            this.PreviousHoveredClickable = current;
            // While any decoration tool is held and a decorable is cached, the tool's phase is
            // returned.
            if (tool != null && this.CurrentHoveredDecorable != null)
            {
                return tool.AssignDecorationPhase;
            }
            return DecorationPhase.None;
        }

        private Clickable PreviousHoveredClickable;

        private IDecorable CurrentHoveredDecorable;

        private DecorationPhase currentActiveDecorationPhase;

        private Coroutine updateRoutineHandler;
    }
}
