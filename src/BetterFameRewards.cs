/*
 * Fame multiplier is one plus the level value, so 0.5 gives 1.5.
 */
using UnityEngine;

public class BetterFameRewards : BasicSkill
{
    public float GetMultiplier()
    {
        return 1 + MainValues[UpgradeLevel];
    }
}
