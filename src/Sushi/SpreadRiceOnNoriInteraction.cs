/*
 * Lets the player spread rice over the nori of the rolling mat's active content with a spreading
 * tool. On start the tool is tweened above the surface's active area, aligned to the surface
 * rotation, and activated once that tween ends. Each frame after that, the stick or mouse axes
 * slide it across the surface, clamped to the active area, and holding left click lowers it. A
 * right click completes the interaction; completion recalculates the covered ratio of the surface
 * and tweens the tool back to its default setup. It outlines the tool while spreading is possible
 * and the rice is not yet spread enough.
 */
using DG.Tweening;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class SpreadRiceOnNoriInteraction : RollingMatInteraction
    {
        /// <summary>
        /// Duration of both the tween toward the surface and the tween back to the default setup.
        /// </summary>
        [SerializeField] private float toolInitialMoveTime;

        /// <summary>
        /// Both offsets are added to the surface's world height to give the tool's lifted and
        /// lowered heights.
        /// </summary>
        [SerializeField] private float toolLiftedOffset;

        [SerializeField] private float toolLoweredOffset;

        private const string BACK_LOC_ID = "tut_back";
        private const string SPREAD_RICE_LOC_ID = "DLC_Sushi_spreadRice";

        private NoriRiceSurface noriRiceSurface;

        private NoriRiceSpreadingTool riceSpreadingTool;
        protected override bool HideCursor => true;
        public NoriRiceSurface NoriRiceSurface => noriRiceSurface;

        public override bool CanExecute(Clickable hoveredClickable)
        {
            RollingMatContent rollingMatContent = rollingMat.GetActiveContent();
            // Needs enough rice, no product yet placed on the content, and the hovered object to
            // be the spreading tool itself.
            return rollingMatContent.RiceHolder.HasEnoughRice && !rollingMatContent.HasAnyProductPlaced() &&
                   hoveredClickable is NoriRiceSpreadingTool;
        }

        protected override void StartExecution(Clickable hoveredClickable)
        {
            base.StartExecution(hoveredClickable);
            riceSpreadingTool = hoveredClickable as NoriRiceSpreadingTool;
            noriRiceSurface = rollingMat.GetActiveContent().RiceHolder.RiceSurface;
            PrepareSpreadingTool();
        }

        private void PrepareSpreadingTool()
        {
            Vector3 activeAreaCenterPosition = noriRiceSurface.GetActiveAreaWorldCenterPosition();
            float liftedHeight = noriRiceSurface.transform.position.y + toolLiftedOffset;
            float loweredHeight = noriRiceSurface.transform.position.y + toolLoweredOffset;
            // Stops any running tweens on the tool, such as a move-back still playing from an
            // earlier completion, before starting new ones.
            riceSpreadingTool.transform.DOKill();
            riceSpreadingTool.transform.DOMove(activeAreaCenterPosition.With(y: liftedHeight),
                toolInitialMoveTime);
            riceSpreadingTool.transform.DORotateQuaternion(noriRiceSurface.transform.rotation, toolInitialMoveTime)
                .OnComplete(delegate { riceSpreadingTool.Activate(noriRiceSurface, liftedHeight, loweredHeight); });
        }

        protected override void UpdateExecuting()
        {
            if (Game.Input.RightClick.GetButtonDown(true, BACK_LOC_ID))
            {
                Complete();
                // Returns at once because completion deactivates the tool, so no tool input is
                // handled after it.
                return;
            }

            if (riceSpreadingTool.IsActive)
            {
                HandleSpreadingToolInput();
            }
        }

        private void HandleSpreadingToolInput()
        {
            // A full axis value moves the tool 0.005 world units per Update call, or 0.025 with a
            // joystick after the multiplier of 5, with no frame-time scaling.
            const float inputMultiplier = 0.005f;
            float moveOnHorizontalAxis = Game.Input.StrategyHorizontal.GetAxis(false) * inputMultiplier;
            float moveOnVerticalAxis = Game.Input.StrategyVertical.GetAxis(false) * inputMultiplier;

            if (Game.Input.JoystickControl)
            {
                moveOnHorizontalAxis *= 5f;
                moveOnVerticalAxis *= 5f;
            }

            // The surface's right and forward vectors have y zeroed, so input moves the tool only
            // in the horizontal plane whatever the surface tilt.
            Vector3 moveOffsetVector = riceSpreadingTool.transform.position +
                                       noriRiceSurface.transform.right.With(y: 0) * moveOnHorizontalAxis +
                                       noriRiceSurface.transform.forward.With(y: 0) * moveOnVerticalAxis;

            // Only X and Z are clamped to the active area, so the tool cannot leave the area the
            // surface treats as active.
            moveOffsetVector = noriRiceSurface.ClampWorldPositionXZToActiveArea(moveOffsetVector);
            // The tool stays lowered only while left click is held.
            riceSpreadingTool.SetLowered(Game.Input.LeftClick.GetButton(true, SPREAD_RICE_LOC_ID));
            riceSpreadingTool.MoveToPosition(moveOffsetVector);
        }

        protected override void OnCompleted()
        {
            base.OnCompleted();
            // Computes the cover ratio that FillMaki later reads as
            // LastCalculatedSurfaceCoverRatio when the maki is rolled.
            noriRiceSurface.PropertiesChecker.CalculateSurfaceCoveredRatio();
            MoveSpreadingToolBack();
            riceSpreadingTool.Deactivate();
        }

        private void MoveSpreadingToolBack()
        {
            Transform defaultSetup = rollingMat.NoriSpreadingToolDefaultSetup;
            riceSpreadingTool.transform.DOKill();
            riceSpreadingTool.transform.DOMove(defaultSetup.position, toolInitialMoveTime);
            riceSpreadingTool.transform.DORotateQuaternion(defaultSetup.rotation, toolInitialMoveTime);
        }

        protected override void GetObjectsToOutline(System.Collections.Generic.List<Clickable> targetList,
            Clickable hoveredClickable)
        {
            RollingMatContent rollingMatContent = rollingMat.GetActiveContent();

            // Same conditions as CanExecute, plus no outline once the rice already covers enough
            // to put ingredients on it.
            if (!rollingMatContent.RiceHolder.HasEnoughRice || rollingMatContent.HasAnyProductPlaced()
                                                            || rollingMatContent.RiceHolder.RiceSurface
                                                                .IsRiceSpreadEnoughToPutIngredients())
            {
                return;
            }

            // Outlines the mat's own spreading tool, not the hovered object.
            targetList.Add(rollingMat.RiceSpreadingTool);
        }
    }
}
