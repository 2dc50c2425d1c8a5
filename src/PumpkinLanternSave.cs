/*
 * Stores a pumpkin lantern's cover state and the GlobalId of its candle, and restores both after
 * loading. Set folds any mid-animation state to its end state and writes -1 when no candle is
 * held. HandleAfterLoadAll finds the candle among the container's Candle objects by that id and
 * hands it, with the cover state, to InitializeFromSave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PumpkinLanternSave : DummySave, ILoadActionsHandler
{
    public PumpkinLantern.CoverState currentCoverState;
    public int attachedCandleGlobalID;
    
    private PumpkinLantern LoadedPumpkinLantern { get; set; }
    
    public override IMovable AfterLoadMovable()
    {
        // Kept so HandleAfterLoadAll can reach the restored lantern; while it is unset the handler
        // does nothing.
        LoadedPumpkinLantern = (PumpkinLantern)base.AfterLoadMovable();
        return LoadedPumpkinLantern;
    }

    public override MovableSave Set(IMovable movable)
    {
        base.Set(movable);

        var pumpkinLantern = (PumpkinLantern)movable;

        currentCoverState = pumpkinLantern.CurrentCoverState;
        currentCoverState = currentCoverState == PumpkinLantern.CoverState.Opening
            ? PumpkinLantern.CoverState.Opened
            : currentCoverState;
        currentCoverState = currentCoverState == PumpkinLantern.CoverState.Closing
            ? PumpkinLantern.CoverState.Closed
            : currentCoverState;
        
        attachedCandleGlobalID = pumpkinLantern.AttachedCandle != null
            ? pumpkinLantern.AttachedCandle.GlobalId
            : -1;
        
        return this;
    }

    public void HandleAfterLoadAll()
    {
        if (LoadedPumpkinLantern == null)
        {
            return;
        }
        
        var candlesInTheMap = Game.KitchenServices?.ObjectContainer?.GetObjects<Candle>(false) ?? new List<Candle>();

        Candle loadedCandle = null;
        // There is no break, so if several candles share the id the last one wins; with no match,
        // null is passed on.
        foreach (var candle in  candlesInTheMap)
        {
            if (candle.GlobalId == attachedCandleGlobalID)
            {
                loadedCandle = candle;
            }
        }
        
        LoadedPumpkinLantern.InitializeFromSave(currentCoverState, loadedCandle);
    }
}
