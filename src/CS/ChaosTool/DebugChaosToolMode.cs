/*
 * Enables combat and every click and hold input and logs a short tag from each handler it
 * overrides, adding the clickable's name and hit point where the overload has them, so the log
 * shows which callbacks fire and in what order.
 */
using UnityEngine;

namespace CS.ChaosTool
{
    public class DebugChaosToolMode : ChaosToolMode
    {
        public override bool LeftClickEnabled => true;
        public override bool RightClickEnabled => true;
        public override bool CombatModeEnabled => true;
        public override string Id => "debugMode";
        public override bool LeftHoldEnabled => true;
        public override bool RightHoldEnabled => true;

        /// <summary>
        /// The hit-point-only click overloads are not overridden, so they log nothing.
        /// </summary>
        public override void HandleLeftClick() => Debug.Log("HLC");
        public override void HandleLeftClick(Clickable clickable, Vector3 hitPoint)
            => Debug.Log("HLC " + clickable.name + " " + hitPoint);
        
        public override void HandleLeftRelease() => Debug.Log("HLR");
        public override void HandleLeftRelease(Clickable clickable)
            => Debug.Log("HLR " + clickable.name);
        public override void HandleLeftHold() => Debug.Log("HLH");
        public override void HandleLeftHold(Clickable clickable, Vector3 hitPoint)
            => Debug.Log("HLH " + clickable.name + " " + hitPoint);

        public override void HandleRightClick() => Debug.Log("HRC");
        public override void HandleRightClick(Clickable gameObject, Vector3 hitPoint)
            => Debug.Log("HRC " + gameObject.name + " " + hitPoint);
        
        public override void HandleRightRelease() => Debug.Log("HRR");
        public override void HandleRightRelease(Clickable clickable)
            => Debug.Log("HRR " + clickable.name);
        
        public override void HandleRightHold()   => Debug.Log("HRH");
        public override void HandleRightHold(Clickable clickable, Vector3 hitPoint)
            => Debug.Log("HRH " + clickable.name + " " + hitPoint);

        /// <summary>
        /// Logs the hovered clickable's name with the over flag.
        /// </summary>
        public override void HandleHover(Clickable clickable, bool over)
            => Debug.Log("HH " + clickable.name + " " + over);
    }
}
