/*
 * Minimal level becomes int.MaxValue when recipe time is unconstrained. The multiplier is one plus
 * the level value.
 */
using UnityEngine;

public class LongerOvertime : BasicSkill
{
    public override int MinimalLvL => Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained == false ? int.MaxValue : base.MinimalLvL;

    public float GetMultiplier()
    {
        return 1 + MainValues[UpgradeLevel];
    }
}
