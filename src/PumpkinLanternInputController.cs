/*
 * Turns button presses into lantern actions each frame. Opening and closing work only while the
 * lantern is in the player's hand and its cover is at the matching end state. Ejecting the candle
 * works only while the lantern is hovered, holds a candle and the player's hand is empty. The
 * checks form one else-if chain, so at most one action fires per frame.
 */
using UnityEngine;

public class PumpkinLanternInputController : MonoBehaviour
{
    [Header("[ Settings ]")] 
    [SerializeField] private string openButtonName;
    [SerializeField] private string closeButtonName;
    [SerializeField] private string ejectCandleButtonName;
    
    [Header("[ References ]")]
    [SerializeField] private PumpkinLantern pumpkinLanternReference;

    private string OpenButtonName => openButtonName;
    private string CloseButtonName => closeButtonName;
    private string EjectCandleButtonName => ejectCandleButtonName;
    private PumpkinLantern PumpkinLanternReference => pumpkinLanternReference;

    protected virtual void Update()
    {
        HandleInput();
    }

    private void HandleInput()
    {
        // All four conditions are read once per frame, before any action runs, so the branches
        // below see one consistent snapshot.
        var hasPumpkinLanternInHand = Game.KitchenServices.KitchenInput.IsInPlayerHand(PumpkinLanternReference);
        var isPumpkinLanternHovered = Game.KitchenServices.KitchenInput.CurrentHovered == PumpkinLanternReference;
        var hasAttachedCandle = PumpkinLanternReference.AttachedCandle != null;
        var hasAnyObjectInHand = Player.Me.ActiveMovable != null;
        
        // Open cover only when the pumpkin lantern is picked up
        if (hasPumpkinLanternInHand &&
            PumpkinLanternReference.CurrentCoverState == PumpkinLantern.CoverState.Closed &&
            IsPressingOpenButton())
        {
            PumpkinLanternReference.OpenCover();
        }
        // Close cover only when the pumpkin lantern is picked up
        else if (hasPumpkinLanternInHand &&
                 PumpkinLanternReference.CurrentCoverState == PumpkinLantern.CoverState.Opened &&
                 IsPressingCloseButton())
        {
            PumpkinLanternReference.CloseCover();
        }
        else if (isPumpkinLanternHovered)
        {
            // Eject candle only when pointing to the pumpkin lantern
            if (hasAttachedCandle &&
                !hasAnyObjectInHand &&
                IsPressingEjectCandleButton())
            {
                // DetachCandle applies its own guards as well, so a press while the cover is
                // closing or picking is locked does nothing.
                PumpkinLanternReference.DetachCandleToPlayerHand();
            }
        }
    }

    private bool IsPressingOpenButton()
    {
        return Game.Input.SpecialAction.GetButtonDown(true, OpenButtonName);
    }

    private bool IsPressingCloseButton()
    {
        return Game.Input.SpecialAction.GetButtonDown(true, CloseButtonName);
    }

    private bool IsPressingEjectCandleButton()
    {
        return Game.Input.SpecialAction.GetButtonDown(true, EjectCandleButtonName);
    }
}
