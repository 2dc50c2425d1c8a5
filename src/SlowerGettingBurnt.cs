/*
 * Burn speed multiplier divides one by the level value, so 2 gives 0.5. Level 0 returns 1, and
 * descriptions show values such as 2x.
 */
using UnityEngine;

public class SlowerGettingBurnt : BasicSkill
{
    public float GetMultipler()
    {
        if(UpgradeLevel == 0) 
        {
            return 1;
        }
        else 
        {
            return 1/MainValues[UpgradeLevel];
        }
        
    }

    public override string GetDescription(bool inScreenGUI)
    {
        return PrepareDescription(inScreenGUI, FloatToStringFormatOption.Multiplication);
    }
}
