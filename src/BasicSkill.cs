/*
 * Upgradeable skill with levels 0 to 3, where the level indexes both MainValues and
 * SkillPointsCost. Upgrade checks fame level, points and the level cap, takes points from
 * SkillSystem, raises the level and fires OnLevelUpgrade. ForceSetUpgrade and TryDisableSkill set
 * the level directly without firing it. PrepareDescription renders the three level values into the
 * localized description and highlights the current one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LanleTix;
using WI;

public class BasicSkill : BasicPerk
{
    public int MinimalFameLevel = -1;
    public List<float> MainValues = new();

    //Level0 will always be 0.
    public List<float> SkillPointsCost = new();
    private int upgradeLevel;

    public int SkillPointsForNextLevel => (int)SkillPointsCost[upgradeLevel];
    /// <summary>
    /// Derived from the level, not the base flag. As a new member it hides BasicPerk.IsUnlock, so
    /// code holding a BasicPerk reference still reads the base flag.
    /// </summary>
    public new bool IsUnlock => upgradeLevel > 0;
    public int UpgradeLevel
    {
        get => upgradeLevel;
        set
        {
            // Subscribers get the new level before it is stored, so reading UpgradeLevel inside a
            // handler still returns the old one.
            if (OnLevelUpgrade != null)
            {
                OnLevelUpgrade(value);
            }

            upgradeLevel = value;
        }
    }
    /// <summary>
    /// Level 0 reads MainValues[0], so the list needs an entry for every level from 0 to 3.
    /// </summary>
    public virtual float CurrentValue => MainValues[upgradeLevel];

    public event levelUpgrade OnLevelUpgrade;

    public void Upgrade()
    {
        if (!AreAllConditionsMet())
        {
            return;
        }

        // The cost is read at the level before the increment. With upgradeLevel 1 and
        // SkillPointsCost[1] = 3, three points are spent and the level becomes 2.
        SkillSystem.Me.SkillPoints -= (int)SkillPointsCost[upgradeLevel];

        AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.SpendSP, (int)SkillPointsCost[upgradeLevel]);


        upgradeLevel++;

        if (upgradeLevel == 3)
        {
            BC.GamingPlatforms.GamingPlatformManager.StatsAchievements.UnlockAchievement("MAX_SKILL");
        }

        OnLevelUpgrade?.Invoke(upgradeLevel);
    }

    public void TryDisableSkill()
    {
        if (IsUnlock)
        {
            SkillSystem.Me.RefundSkill(this);
        }
        
        ForceSetUpgrade(0);
    }

    public bool AreAllConditionsMet()
    {
        return IsAppropriateFameLevel() && HasEnoughSkillPoints() && !IsMaxSkillLevel();
    }

    public bool IsAppropriateFameLevel()
    {
        return PlayerStats.Me.fameLevel >= MinimalFameLevel;
    }

    public bool HasEnoughSkillPoints()
    {
        // Once the level reaches the end of SkillPointsCost, the previous level's cost is compared
        // instead.
        return (upgradeLevel < SkillPointsCost.Count)
            ? (SkillSystem.Me.SkillPoints >= SkillPointsCost[upgradeLevel])
            : (SkillSystem.Me.SkillPoints >= SkillPointsCost[upgradeLevel - 1]);
    }

    public bool IsMaxSkillLevel()
    {
        return upgradeLevel == 3;
    }

    public void ClearUpgradeEvent()
    {
        OnLevelUpgrade = null;
    }

    /// <summary>
    /// UNSTABLE, DO NOT USE THIS FUNCTION IN ORDINARY SITUATIONS. THIS FUNCTION EXISTS JUST FOR SETTINGS UP PERKS DURING LOAD.
    /// </summary>
    public void ForceSetUpgrade(int LvL)
    {
        // Values above 3 are ignored, and no event fires and no points change.
        if (LvL <= 3)
        {
            upgradeLevel = LvL;
        }
    }

    public virtual string GetDescription(bool inScreenGUI)
    {
        return PrepareDescription(inScreenGUI, FloatToStringFormatOption.Percent);
    }

    public enum FloatToStringFormatOption
    {
        None,
        Percent,
        Multiplication
    }

    protected string PrepareDescription(bool inScreenGUI, FloatToStringFormatOption formatOption)
    {
        string desc = Localization.Get(LocalizationDescriptionKey);

        string[] dataToFormat = new string[3];

        // Only MainValues[1] to [3] are shown. With {0, 0.1, 0.2, 0.3} at level 2 and Percent, the
        // result is 10%/20%/30% with 20% green (underlined on screen), placed into {0} of the
        // description.
        for (int i = 1; i <= 3; i++)
        {
            switch (formatOption)
            {
                case FloatToStringFormatOption.None:
                    dataToFormat[i - 1] = MainValues[i].ToString();
                    break;
                case FloatToStringFormatOption.Percent:
                    dataToFormat[i - 1] = $"{MainValues[i]:0%}";
                    break;
                case FloatToStringFormatOption.Multiplication:
                    dataToFormat[i - 1] = $"{MainValues[i]:0x}";
                    break;
            }

            if (i == upgradeLevel)
            {
                dataToFormat[i - 1] = dataToFormat[i - 1].FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Green]);

                if (inScreenGUI)
                {
                    dataToFormat[i - 1] = dataToFormat[i - 1].FormatUnderline();
                }
            }

        }

        string valuesToInsert = dataToFormat[0] + "/" + dataToFormat[1] + "/" + dataToFormat[2];

        desc = string.Format(desc, valuesToInsert);

        return desc;
    }
    public delegate void levelUpgrade(int lvl);
}
