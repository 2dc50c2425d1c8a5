/*
 * Fame loss multiplier is one minus the level value, so 0.25 gives 0.75.
 */
using UnityEngine;

public class SmallerFameLost : BasicSkill
{
    public float GetMultiplier()
    {
        return 1 - MainValues[UpgradeLevel];
    }
}
