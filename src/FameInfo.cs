/*
 * Serializable per-fame-level tuning whose derived properties turn serve time and percentages into
 * phase lengths. The preparation and cleaning percentages are scaled by the matching skill
 * multiplier when SkillSystem reports that skill, and the day and phase lengths build on those
 * scaled values. Rush-hour length and offset are computed from the current serve period on first
 * read and then cached.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FameInfo 
{
    public enum NextRecipeMode {SECONDS_AFTER, PERCENTAGE_OF_PREVIOUS};

    public int level;
    public int minFame;
    public List<float> fameAdd;
    public List<int> tipAdd;
    public float recipeProfitMultiplier;
    public float recipeBackupTime;
    public float realizationOverMultiplier;
    public float preparationTimePercentage = 0.1f;
    public float cleaningTimePercentage = 0.1f;
    public float serveTimeInRealMinutes;
    public bool eventsActive;
    public int maxEventsNo;
    public float eventBaseAssignChance = 0.65f;
    public float eventAssignIncrease = 0.15f;

    public float firstRecipeMin;
    public float firstRecipeMax;


    public float rushHoursPeriod;
    public float rushHoursMinIntensity;
    public float rushHoursMaxIntensity;
    /// <summary>
    /// -1 marks a value not yet computed; the first read of the matching property fills it.
    /// </summary>
    private float rushHoursOffset = -1;
    private float rushHoursTime = -1;

    public float minDishIntensity = 4f;
    public float maxDishIntensity = 7f;

    public float DayTimeInRealMinutes
    {
        get
        {
            // Serve time is the share of the day left after preparation and cleaning, so the whole
            // day is serve time divided by that share: 8 serve minutes with 0.1 and 0.1 give 10
            // minutes. The two percentages together must stay below 1.
            return serveTimeInRealMinutes/(1 - (PreparationTimePercentage + CleaningTimePercentage));
        }
    }


    public float PreparationPhaseInRealMinutes
    {
        get { return DayTimeInRealMinutes*PreparationTimePercentage; }
    }
    
    public float CleaningPhaseInRealMinutes
    {
        get { return DayTimeInRealMinutes * CleaningTimePercentage; }
    }    
	
	public float PreparationTimePercentage
	{
		get
		{
			LongerPreparationPhaseTime perk;
			if (SkillSystem.TryGetSkillStatic(out perk))
			{
				return preparationTimePercentage * perk.GetMultipler();
			}
			return preparationTimePercentage;
		}
	}

	public float CleaningTimePercentage
	{
		get
		{
			LongerCleaningPhaseTime perk;
			if (SkillSystem.TryGetSkillStatic(out perk))
			{
				return cleaningTimePercentage * perk.GetMultipler();
			}
			return cleaningTimePercentage;
		}
	}

    public float RushHoursOffset {
        get
        {
            // Centers the rush window inside the serve period: a 600-second period with a
            // 300-second rush gives an offset of 150.
            if (rushHoursOffset == -1)
            {
                if (RushHoursTime == 0)
                {
                    rushHoursOffset = 0;
                }
                else
                {
                    rushHoursOffset = (Game.CurrentClassicGameService.StandardTime.GetServePeriodTimeInSeconds() - RushHoursTime)/2;
                }
            }
            return rushHoursOffset;
        }
    }

    public float RushHoursTime {
        get
        {
            if (rushHoursTime == -1)
            {
                // rushHoursPeriod is a fraction of the serve period in seconds, so 0.5 of 600
                // gives 300. The result stays cached, so later changes to the serve period are not
                // picked up.
                rushHoursTime = rushHoursPeriod == 0 ? 0 : Game.CurrentClassicGameService.StandardTime.GetServePeriodTimeInSeconds()*rushHoursPeriod;
            }

            return rushHoursTime;
        }
    }
}
