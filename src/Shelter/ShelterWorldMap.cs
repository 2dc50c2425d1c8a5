/*
 * Clickable world map that opens a read-only map window. It is unusable in sandbox mode or while
 * Lock has locked it. Hover and hint follow CanOpenMap, and clicks are also ignored while a weapon
 * is held in shelter mode.
 */
using Shelter.GUI;
using LanleTix;

namespace Shelter
{
    public class ShelterWorldMap : Clickable
    {
        private bool locked;

        public bool CanOpenMap => !GameManager.Me.IsSandboxMode && !locked;

        private void Update()
        {
            if (!IsHovered || !CanOpenMap)
                return;

            Game.Input.LeftClick.ShowUIHint("tut_show_map");
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            if (!CanOpenMap)
                return;
            
            base.OnHover(over, beforeClick, LookForRange);
        }

        public void Lock(bool isLocked = true)
        {
            locked = isLocked;
        }

        public override void OnLeftClick()
        {
            // Checked before the base click, so holding a weapon also suppresses the base click
            // handling.
            if (BlockInputDueToRifle())
                return;

            if (!CanOpenMap)
                return;
            
            base.OnLeftClick();
            GUIShelter.Me.WorldMap.OpenReadonly();
        }

        private bool BlockInputDueToRifle()
        {
            // Only applies in shelter mode; a missing shelter service or weapon manager lets the
            // click through.
            if (GameManager.Me.GameState.HasFlag(GameState.Shelter))
            {
                var weaponManager = Game.CurrentShelterGameService?.WeaponManager;
                if (weaponManager?.CurrentWeapon != null)
                    return true;
            }

            return false;
        }
    }
}
