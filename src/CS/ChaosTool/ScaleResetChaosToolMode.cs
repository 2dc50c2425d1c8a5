/*
 * Adds a scale-reset shot that is only available while the active chaos tool is in its scale mode
 * with combat enabled. The shot is triggered by the alternate shoot button. Update raycasts and
 * passes the hit to HandleLeftClick. That method fires through the bullet base class and then
 * blocks further shots for LeftClickDelay. When the shot reaches a movable, HandleOnTargetReached
 * asks the ScaleChaosToolMode on the same GameObject to reset that object's scale.
 */
using UnityEngine;

namespace CS.ChaosTool
{
    public class ScaleResetChaosToolMode : BulletChaosToolMode
    {
        #region Fields

        [Header("Scale Reset Chaos Tool Mode")]
        [SerializeField]
        private CustomCursor modeResetCursor;

        private ScaleChaosToolMode scaleChaosToolMode;

        #endregion

        #region Properties

        /// <summary>
        /// Null when the player's active movable is not a ChaosTool, which makes
        /// ShouldAllowResetScale false.
        /// </summary>
        public ChaosTool ChaosTool => Player.Me.ActiveMovable as ChaosTool;
        public bool IsAllowToHandleLeftClick { get; set; } = true;

        public override CustomCursor Cursor
        {
            get
            {
                // During the cooldown the reset cursor is shown. Start sets its animation time to
                // LeftClickDelay, so one animation cycle spans the whole lockout.
                if (!IsAllowToHandleLeftClick)
                {
                    return modeResetCursor;
                }

                return base.Cursor;
            }
        }

        #endregion

        #region Methods

        private void Awake()
        {
            // Looked up in Awake on the same GameObject; when it is missing, resets are never
            // allowed and target hits do nothing.
            scaleChaosToolMode = GetComponent<ScaleChaosToolMode>();
        }

        private void Start()
        {
            GUI.GUIKitchen.Me.customCursors.SetCursorAnimationTime(modeResetCursor, LeftClickDelay);
        }

        private void Update()
        {
            if (ShouldAllowResetScale() && Game.Input.ChaosGunShootAlt2.GetButtonDown(true, "chaostool_resetsize"))
            {
                // Raycasts with a distance of 20 and passes both the hit clickable and the hit
                // point to the shot logic.
                Clickable clickable = Game.KitchenServices.KitchenInput.Raycast(out Vector3 hitPoint, () => 20);
                HandleLeftClick(clickable, hitPoint);
            }
        }

        private bool ShouldAllowResetScale()
        {
            return ChaosTool != null && ChaosTool.CurrentMode is ScaleChaosToolMode && scaleChaosToolMode != null && scaleChaosToolMode.CombatModeEnabled;
        }

        public override void HandleLeftClick(Clickable clickable, Vector3 hitPoint)
        {
            // Acts as a cooldown gate: the flag is cleared right after firing and set again by a
            // coroutine after LeftClickDelay. Clicks arriving in between are dropped.
            if (IsAllowToHandleLeftClick)
            {
                base.HandleLeftClick(clickable, hitPoint);
                IsAllowToHandleLeftClick = false;
                Game.Coroutines.StartWaitForSeconds(() => IsAllowToHandleLeftClick = true, LeftClickDelay);
            }
        }

        public override void HandleOnTargetReached(Clickable clickable)
        {
            // Hits on clickables that are not IMovable are ignored.
            if (clickable is IMovable movable)
            {
                scaleChaosToolMode?.TryResetObjectScale(movable);
            }
        }
        
        #endregion
    }
}
