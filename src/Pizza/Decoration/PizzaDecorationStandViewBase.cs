/*
 * Base view for the decoration stand that pairs its required camera component with an optional
 * world-space virtual cursor. Enter moves the camera; when the move ends, the cursor is set up,
 * then OnAfterEnter and the caller's callback fire in that order. HandleUpdate lets the camera
 * move only while the flow manager's rolling pin can roll, and reports a view change from that.
 * Exit hides the cursor when one is used and returns the camera position; Deinit simply calls
 * Exit.
 */
using System;
using CS.GUI;
using UnityEngine;

namespace Pizza.Decoration
{
    [RequireComponent(typeof(PizzaDecorationCameraComponentBase))]
    public class PizzaDecorationStandViewBase : MonoBehaviour
    {
        /// <summary>
        /// Gates cursor setup on enter and hiding on exit.
        /// </summary>
        [SerializeField] private bool useCursor;
        /// <summary>
        /// Passed to the cursor's Init as its fake flag.
        /// </summary>
        [SerializeField] private bool hideCursor;

        public PizzaDecorationCameraComponentBase CameraSystem { get; protected set; }

        protected event Action<Vector3> OnAfterEnter;

        private PizzaDecorationFlowManager flowManager;

        public virtual bool CanExitView => true;
        protected virtual bool CursorVisible => useCursor;

        public virtual string LocalizationKey => "";

        protected virtual void Awake()
        {
            CameraSystem = GetComponent<PizzaDecorationCameraComponentBase>();
        }

        public void Init(Vector3 minLocalPositions, Vector3 maxLocalPositions)
        {
            CameraSystem.Init(minLocalPositions, maxLocalPositions);
        }

        public virtual void Deinit()
        {
            Exit();
        }

        /// <summary>
        /// The flow manager is fetched lazily on the first update and cached afterwards. The base
        /// view never requests an exit.
        /// </summary>
        public virtual float HandleUpdate(out bool changeView, out bool next, out bool exit)
        {
            if (CursorVisible)
            {
                GUIKitchen.Me.WorldSpaceVirtualCursor.Show();
            }

            if (flowManager == null)
            {
                flowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
            }

            next = false;
            changeView = false;
            
            // changeView and next are assigned before this check, so they stay false whenever the
            // pin cannot roll.
            if (flowManager.PizzaDecorationViewController.RollingPin.CanRoll)
            {
                changeView = CameraSystem.HandleCameraMovement(out next);
            }
            
            exit = false;
            return 0f;
        }

        public virtual Vector3 Exit()
        {
            if (useCursor)
            {
                RemoveWorldCursor();
            }

            return CameraSystem.ViewCameraTransform.position;
        }

        public virtual void Enter(Vector3 position, bool forceUsePosition = false, Action onEnd = null,
            bool ignoreTime = false)
        {
            TriggerCameraEnter(position, onEnd, ignoreTime);
        }

        protected void TriggerCameraEnter(Vector3 position, Action onEnd = null, bool ignoreTime = false)
        {
            CameraSystem.Enter(position, () =>
                {
                    InitializeCursor(hideCursor);
                    OnAfterEnter?.Invoke(position);
                    onEnd?.Invoke();
                },
                ignoreTime
            );
        }

        /// <summary>
        /// The cursor area is sized from the GUI's actual width and reference height, and the
        /// cursor is re-centred on every enter.
        /// </summary>
        protected void InitializeCursor(bool fake)
        {
            if (!useCursor) { return; }

            GUIKitchen.Me.WorldSpaceVirtualCursor.Init(null,
                () => new Vector2(GUIKitchen.Me.actualWidth, GUIKitchen.Me.referenceHeight), null, fake);
            GUIKitchen.Me.WorldSpaceVirtualCursor.ResetToCenter();
            if (CursorVisible)
            {
                GUIKitchen.Me.WorldSpaceVirtualCursor.Show();
            }
        }

        private void RemoveWorldCursor()
        {
            GUIKitchen.Me.WorldSpaceVirtualCursor.Hide();
        }

        public virtual void GetInputNotification()
        {
        }
    }
}
