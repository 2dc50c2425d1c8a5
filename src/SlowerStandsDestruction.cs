/*
 * Stand destruction multiplier is one minus the level value, so 0.3 gives 0.7.
 */
using UnityEngine;

public class SlowerStandsDestruction : BasicSkill
{
    public float GetMultipler()
    {
        return 1 - MainValues[UpgradeLevel];
    }
}
