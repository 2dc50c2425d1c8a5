/*
 * Product price multiplier is one minus the level value, so 0.1 gives 0.9.
 */
using UnityEngine;

public class BetterProductPrices : BasicSkill
{
    public float GetMultipler()
    {
        return 1 - MainValues[UpgradeLevel];
    }
}
