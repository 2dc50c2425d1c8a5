/*
 * Cooking point multiplier is one plus the level value, so 0.1 gives 1.1.
 */
using UnityEngine;

public class BetterCookingPointGrantsFromRecipes : BasicSkill
{
    public float GetMultipler()
    {
        return 1 + MainValues[UpgradeLevel];
    }
}
