/*
 * Tip multiplier is one plus the level value, so 0.25 gives 1.25.
 */
using UnityEngine;

public class BetterTips : BasicSkill
{
    public float GetMultipler()
    {
        return 1 + MainValues[UpgradeLevel];
    }
}
