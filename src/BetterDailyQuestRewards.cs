/*
 * Quest reward multiplier is one plus the level value, so 0.3 gives 1.3.
 */
using UnityEngine;

public class BetterDailyQuestRewards : BasicSkill
{
    public float GetMultipler()
    {
        return 1 + MainValues[UpgradeLevel];
    }
}
