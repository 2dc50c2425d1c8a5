/*
 * Experience per star is the Constants default at level 0, otherwise MainValues at the level
 * truncated to int. Descriptions show raw numbers, not percentages.
 */
using UnityEngine;

public class BetterExpReward : BasicSkill
{
    public int GetExpPerStar()
    {
        if (UpgradeLevel == 0) 
        {
            return Constants.Me.RecipesExperiencePerStar;
        }
        else 
        {
            return (int)MainValues[UpgradeLevel];
        }   
    }

    public override string GetDescription(bool inScreenGUI)
    {
        return PrepareDescription(inScreenGUI, FloatToStringFormatOption.None);
    }
}
