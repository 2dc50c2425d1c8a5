/*
 * Cooling multiplier is one over the level value, so 4 gives 0.25. Level 0 returns 1, and
 * descriptions read like 4x.
 */
using UnityEngine;

public class SlowerGettingCold : BasicSkill
{
    public float GetMultipler()
    {
        if (UpgradeLevel == 0)
        {
            return 1;
        }
        else
        {
            return 1 / MainValues[UpgradeLevel];
        }
    }

    public override string GetDescription(bool inScreenGUI)
    {
        return PrepareDescription(inScreenGUI, FloatToStringFormatOption.Multiplication);
    }
}
