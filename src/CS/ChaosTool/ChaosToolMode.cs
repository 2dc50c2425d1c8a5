/*
 * Abstract base for the tool's modes, built as a MonoBehaviour so each mode's look and timing are
 * set in the Inspector. Serialized fields for light color, icon, screen texture, cursors, click
 * delays and recoil animation names are exposed through read-only properties, most of them virtual
 * so a subclass can compute them from its own state. Each subclass must supply an Id and flags for
 * combat mode and for left and right click and hold. Every input handler is an empty virtual
 * method, so a mode overrides only the overloads it reacts to.
 */
using UnityEngine;

namespace CS.ChaosTool
{
    public abstract class ChaosToolMode : MonoBehaviour
    {
        /// <summary>
        /// ColorUsage(true, true) lets the Inspector pick this color with alpha and HDR intensity.
        /// </summary>
        [SerializeField]
        [ColorUsage(true, true)]
        private Color lightColor;
        
        [SerializeField]
        private Sprite ico;
        
        [SerializeField]
        private Texture2D screenTexture;
        
        [SerializeField] 
        private float leftClickDelay;
        
        [SerializeField]
        private float rightClickDelay;

        [SerializeField]
        private string leftClickRecoilAnimation;

        [SerializeField]
        private string rightClickRecoilAnimation;

        [SerializeField]
        private string leftReleaseRecoilAnimation;

        [SerializeField]
        private string rightReleaseRecoilAnimation;
        
        public Color LightColor => lightColor;

        public Sprite Ico => ico;

        public Texture2D ScreenTexture => screenTexture;
        
        public abstract string Id { get; }
        
        public abstract bool CombatModeEnabled { get; }

        public abstract bool LeftClickEnabled { get; }

        public abstract bool LeftHoldEnabled { get; }
        
        public abstract bool RightClickEnabled { get; }
        
        public abstract bool RightHoldEnabled { get; }

        [SerializeField]
        protected CustomCursor cursor;

        [SerializeField]
        private CustomCursor modeEnterCursor;

        /// <summary>
        /// Virtual so a mode can switch cursors with its state; the firecracker, randomizer and
        /// scale modes fall back to this serialized cursor when their own state picks none.
        /// </summary>
        public virtual CustomCursor Cursor => cursor;

        public virtual CustomCursor ModeEnterCursor => modeEnterCursor;

        /// <summary>
        /// ObjectShootChaosToolMode reads this as the hold time after which a held left button
        /// fires again.
        /// </summary>
        public virtual float LeftClickDelay => leftClickDelay;

        public virtual float RightClickDelay => rightClickDelay;

        public virtual string LeftClickRecoilAnimation => leftClickRecoilAnimation;

        public virtual string RightClickRecoilAnimation => rightClickRecoilAnimation;

        public virtual string LeftReleaseRecoilAnimation => leftReleaseRecoilAnimation;
        
        public virtual string RightReleaseRecoilAnimation => rightReleaseRecoilAnimation;

        public virtual void HandleModeEnter() { }

        public virtual void HandleModeExit() { }

        #region Left click handlers

        /// <summary>
        /// Handlers come in overloads with no target, with only a hit point, and with the clicked
        /// Clickable plus hit point; overriding one overload does not replace the others.
        /// </summary>
        public virtual void HandleLeftClick() { }

        public virtual void HandleLeftClick(Vector3 hitPoint) { }

        public virtual void HandleLeftClick(Clickable clickable, Vector3 hitPoint) { }

        public virtual void HandleLeftRelease() { }

        public virtual void HandleLeftRelease(Clickable clickable) { }

        public virtual void HandleLeftHold() { }

        public virtual void HandleLeftHold(Clickable clickable, Vector3 hitPoint) { }

        #endregion

        #region Right click handlers

        public virtual void HandleRightClick() { }

        public virtual void HandleRightClick(Vector3 hitPoint) { }

        public virtual void HandleRightClick(Clickable clickable, Vector3 hitPoint) { }
        
        public virtual void HandleRightRelease() { }

        public virtual void HandleRightRelease(Clickable clickable) { }

        public virtual void HandleRightHold() { }

        public virtual void HandleRightHold(Clickable clickable, Vector3 hitPoint) { }

        #endregion

        /// <summary>
        /// Modes that override this store over as their on-target state when clickable is an
        /// IMovable and clear it otherwise.
        /// </summary>
        public virtual void HandleHover(Clickable clickable, bool over) { }
    }
}
