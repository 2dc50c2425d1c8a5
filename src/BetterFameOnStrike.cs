/*
 * Counts consecutive recipes that reach the star minimum. Once the streak reaches the Constants
 * threshold, the multiplier gains the level value.
 */
using UnityEngine;

public class BetterFameOnStrike : BasicSkill
{
    public int StrikeCounter;


    public void ReportEndRecipe(int starCount)
    {
        // Any recipe below the star minimum resets the streak to zero.
        if (Constants.Me.MinimalStarCountForStrike <= starCount)
            StrikeCounter++;
        else
            StrikeCounter = 0;
    }

    public float GetMultipler()
    {
        float multiplier = 1f;

        if (StrikeCounter >= Constants.Me.MinimalStrikeCounterForAddFame)
            multiplier += MainValues[UpgradeLevel];
        return multiplier;
    }
}
