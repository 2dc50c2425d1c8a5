/*
 * Locking this perk clears the player's running state. It is usable only while the mop is
 * inactive, player movement is enabled and no checkout stand is active.
 */
using UnityEngine;

public class QuickSteps : BasicPerk
{
    public override bool IsUnlock
    {
        get => base.IsUnlock;
        set
        {
            base.IsUnlock = value;
            if (!IsUnlock)
            {
                Player.Me?.ClearIsRunning();
            }
        }
    }

    public bool CanUsePerk ()
    {
        return !Mop.IsActive && Game.KitchenServices.KitchenInput.PlayerMovementEnabled &&
               (CheckoutStand.Me == null || !CheckoutStand.Me.isActive);
    }

    public override string GetDescription()
    {
        // Inserts the Space button sprite into {0} of the description.
        return string.Format(base.GetDescription(), LanleTix.Singleton<TextIconsBank>.Me.GetButtonSprite("Space"));
    }
}
