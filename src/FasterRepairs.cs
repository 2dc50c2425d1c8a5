/*
 * Repair time multiplier is one minus the level value, so 0.2 gives 0.8.
 */
using UnityEngine;

public class FasterRepairs : BasicSkill
{
    public float GetMultipler()
    {
        return 1 - MainValues[UpgradeLevel];
    }
}
