/*
 * An object that shows its hover outline only while the current hand mode is in a chosen list.
 * When blocking is enabled, it also suppresses the outline if the normal hover hit lies closer to
 * the camera than its own.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomOutline : Clickable
{
    [Header("CustomOutline")] public bool ShouldBeBlockedByNormalOutline;

    [Header("Blockade on selected HandMode doesn't work on custom outline")]
    public List<CustomOutlineManager.Mode> OnWhichHandModeShouldShowOutline;
    /// <summary>
    /// Set on each OnHover call and cleared in the next Update, so the blocking rule is checked
    /// once more one frame after a hover.
    /// </summary>
    bool OnHoverWasTracked;

    void Update()
    {
        if (OnHoverWasTracked)
        {
            if (ShouldTurnOffOutline())
                base.OnHover(false, false, true);

            OnHoverWasTracked = false;
        }
    }

    bool ShouldTurnOffOutline()
    {
        // Blocks when something is currently hovered and hoveredHitPoint is nearer the main camera
        // than temphoveredHitPoint.
        return
            ShouldBeBlockedByNormalOutline &&
            Game.KitchenServices.KitchenInput.CurrentHovered != null &&
            Vector3.Distance(Game.KitchenServices.KitchenInput.hoveredHitPoint, Camera.main.transform.position) <
            Vector3.Distance(Game.KitchenServices.KitchenInput.temphoveredHitPoint, Camera.main.transform.position);
    }

    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
        OnHoverWasTracked = true;
        if (ShouldTurnOffOutline())
        {
            base.OnHover(false, false, true);
            return;
        }

        // Uses an exact match on CurrentMode: list entries are compared by equality, not tested as
        // flag bits.
        if (OnWhichHandModeShouldShowOutline.Any(mode => mode == LanleTix.TemporalSingleton<CustomOutlineManager>.Me.CurrentMode))
        {
            base.OnHover(over, beforeClick);
            return;
        }

        // When the current mode is not listed, the hover is reported as off with beforeClick set
        // to true.
        base.OnHover(false, true);
    }
}
