/*
 * Reports unlocked whenever the game state has the Baking flag, otherwise returns the stored flag.
 */
using UnityEngine;
using LanleTix;

public class HeatProofGloves : BasicPerk
{
    public override bool IsUnlock 
    {
        get 
        {
            if (GameManager.Me.GameState.HasFlag(GameState.Baking))
                return true;
            return base.IsUnlock;
        }
    }
}
