/*
 * Repair price multiplier is one minus the level value, so 0.4 gives 0.6.
 */
using UnityEngine;

public class BetterRepairPrices : BasicSkill
{
    public float GetMultipler()
    {
        return 1 - MainValues[UpgradeLevel];
    }
}
