/*
 * Turns a clickable scene object into a source of rifle ammo backed by the current shelter
 * WeaponManager. In sandbox mode, Start adds 999 available rifle ammo. While the object is
 * hovered, outside context mode, and with ammo available, Update shows a left-click hint each
 * frame. A left click then plays a pickup sound and adds to held rifle ammo. Hovering also starts
 * the hover display coroutine and shows this object in the shared hover window.
 */
using UnityEngine;
using CS.GUI;
using DarkTonic.MasterAudio;

namespace Shelter {
    public class AmmoSpawner : Clickable {
        /// <summary>
        /// Sets the most ammo one click can take. With 30 available a click takes 12, and with 5
        /// available it takes 5.
        /// </summary>
        [SerializeField] private int SingleUseAmmo = 12;

        [SerializeField] private string ammoPickupSound;
        [SerializeField] private float ammoPickupSoundDelay;

        /// <summary>
        /// The manager is looked up on every access, so it always comes from the shelter game
        /// service that is current at the time of the call.
        /// </summary>
        private WeaponManager WeaponManager => Game.CurrentShelterGameService.WeaponManager;

        public int AvailableAmmo => WeaponManager.CurrentAvailableAmmo(WeaponManager.WeaponType.Rifle);

        private void Start() {
            if (GameManager.Me.IsSandboxMode) {
                // Runs once when the object starts, and only in sandbox mode.
                Game.CurrentShelterGameService.WeaponManager.AddAvailableAmmo(WeaponManager.WeaponType.Rifle, 999);
            }
        }

        private void Update() {
            if (!IsHovered) {
                return;
            }

            if (ContextStrategyController.Me.IsCurrentContextMode) { // hide if in context mode
                return;
            }

            // The hint is shown only when ammo remains, because a click with nothing available has
            // no effect.
            if (AvailableAmmo > 0) {
                Game.Input.LeftClick.ShowUIHint("DLC_Shelter_take_ammo");
            }
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true) {
            // Always passes true for LookForRange, whatever value the caller gave.
            base.OnHover(over, beforeClick, true);

            if (over) {
                shouldDisplayOnHover = true;
                // Every hover-in starts a new coroutine. Hover-out only clears the flag and stops
                // nothing.
                StartCoroutine(DisplayOnHover(0));
            } else {
                shouldDisplayOnHover = false;
            }
        }

        public override void OnLeftClick() {
            // With zero ammo available the click does nothing, so no sound plays.
            if (AvailableAmmo > 0) {
                TakeAmmo();
            }
        }

        private void TakeAmmo() {
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform(ammoPickupSound, transform, delaySoundTime: ammoPickupSoundDelay);

            // The amount is capped by both what is available and the per-click limit.
            var ammoTaken = Mathf.Min(AvailableAmmo, SingleUseAmmo);
            WeaponManager.AddHeldAmmo(WeaponManager.WeaponType.Rifle, ammoTaken);
        }

        protected override void sendInfoToHoverWindow() {
            base.sendInfoToHoverWindow();
            GUIKitchen.Me.hoverWindow.Show(this);
        }
    }
}
