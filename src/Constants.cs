/*
 * Central configuration asset that holds game tuning tables and lookup methods over them, reached
 * through the static Me accessor. Me loads the asset from Resources on first use and raises
 * maxStars to the highest star in pointsToStars. Static members cover the camera field of view and
 * the time-setting bounds. The field of view is read from the global INI config, with a bundled
 * default INI as fallback. Instance methods map raw numbers to levels, stars, penalties,
 * experience and day phases by scanning serialized lists, so those lists must be non-empty and
 * ordered as each method assumes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.Settings;
using UnityEngine;

[CreateAssetMenu(fileName = "Constants", menuName = "CS/Constants", order = 99)]
public class Constants : ScriptableObjectExtended<Constants>
{
    [HideInInspector]
    public const string RealCompanyName = "PridaVioStudio";
    [SerializeField, HideInInspector]
	public Font font;

    /// <summary>
    /// Cached asset instance; it stays null until the first read of Me, which loads and fills it.
    /// </summary>
    static Constants me;

    public static Constants Me
    {
        get
        {
            if (me == null)
            {
                // The asset must sit in a Resources folder under the name consts; later reads
                // reuse the cached instance.
                me = GetInstance(Resources.Load<Constants>("consts"));
                // Raises maxStars to the highest star value among the pointsToStars entries: stars
                // 1, 3 and 5 leave it at 5 unless it already held more.
                foreach (PointsToStar star in me.pointsToStars)
                {
                    if (star.star > me.maxStars)
                        me.maxStars = star.star;
                }
                
            }
            return me;
        }
    }
    #region VIDEO
    public static string fovPrefsName = "FOVValue";
    public static float fovDefaultValue = 60f;
    public static float MaxFov = 110f;
    public static float MinFov = 50f;

    public static INI DefaultSettings
    {
        get
        {
            if (defaultSettings == null)
            {
                // Parsed once from the defaultSettings.ini text asset in Resources and kept in
                // defaultSettings for later calls.
                defaultSettings = new INI();
                defaultSettings.LoadFromString(Resources.Load<TextAsset>("defaultSettings.ini").text);
            }
            return defaultSettings;
        }
    }

    static INI defaultSettings;

    public static float GetCameraFov()
    {
        // Reads video/fov from the global config, falling back first to the bundled defaults and
        // then to 60; a stored 120 comes back as 110 and a stored 40 as 50.
        return Mathf.Clamp(INI.GlobalConfig.GetFloat("video", "fov", DefaultSettings.GetFloat("video", "fov", fovDefaultValue)), MinFov, MaxFov);
    }

    #endregion

    public static int minStarCollect = 10;
    public static int maxStarCollect = 100;
    public static float minTimeSet = 10f;
    public static float maxTimeSet = 90f;

    /// <summary>
    /// Converts the minute bounds to seconds: 10 gives 600 and 90 gives 5400.
    /// </summary>
    public static float FNMinTimeSetSeconds
    {
        get { return minTimeSet * 60f; }
    }

    public static float FNMaxTimeSetSeconds
    {
        get { return maxTimeSet * 60f; }
    }

    [SerializeField]
	public List<LevelsInfo> ExperienceLevelsThreshold;

    [SerializeField, HideInInspector]
	public RecipeInfos recipeInfos;


    [SerializeField]
    public List<DishesOfDayInfo> dishesOfDay;

    [SerializeField]
	public List<FameInfo> fameInfos;


    [SerializeField]
	public List<PointsToStar> pointsToStars;

    [SerializeField] public float DishRefundLevel = 5;
    [SerializeField] public float FameCheatingMultiplier = 2f;

    [SerializeField]
	public List<QuantityRatioToPenalty> quantityRatioToPenalty;
    [SerializeField]
	public List<QuantityRatioToPenalty> quantityRatioToPenaltyAdditional;

    [SerializeField]
    public float SatisfyingProductsQuantityRatio = 0.75f;

    [SerializeField]
    public ContestsInfos contestInfos;

    [SerializeField]
    private List<ContestExperienceRewards> contestExperienceRewards;

    [SerializeField]
    public float MistakeValueCheck = 0.98f;

    [SerializeField]
    public float PowerNeededToMakeDamage;

    [SerializeField]
    public float MassNeededToMakeDamage;

    [SerializeField]
    public float FameRecoveryOnRefund = 0.75f;

    [SerializeField, HideInInspector] public int minCutQuantity = 3;

	[SerializeField]
	[Tooltip("Value in miliseconds")]
	public float notificationActiveTime;

    [SerializeField]
    public int DishAnalyzerMinStars = 5;

    [SerializeField]
    public float DishesOfDayAvailabilityPoints = 15;

    public byte[] saveSalt;


    [HideInInspector]
    public int maxStars;

    public List<DecorationCost> decorationCosts;

    [SerializeField] 
    public FluidInfos fluidInfos;

    [SerializeField]
    public ContainersInfo containersInfo;

    [SerializeField]
    public float multiplierOnMissingSkewerInProduct = 0.5f;

    [SerializeField]
    public int DailyExperience = 500;

    [SerializeField]
    public int ContestBasicExperience = 25;

    [SerializeField]
    public int StarEarnedExpeirence = 500;

    [SerializeField]
    public int RecipesExperiencePerStar = 30;


    [SerializeField]
    public float JurorHourMin = 14;

    [SerializeField]
    public float JurorHourMax = 17;

    [SerializeField]
    public float JurorPassedNextLevelFameAdd = 0.1f;

    [SerializeField]
    public float JurorFailedLevelPercentage = 0.5f;

    [SerializeField]
    public float FameLooseWarningPercentage = 0.05f;

    [SerializeField]
    public float FameLostPercentage = 0.5f;

    [SerializeField]
    public List<DayHoursInfo> dayHours = new List<DayHoursInfo>();

    /// <summary>
    /// Takes the span from the first to the last dayHours entry, so the entries must be in
    /// ascending hour order: hours 8 and 22 give 14, and fewer than two entries give 8.
    /// </summary>
    public float DayLengthInHours
    {
        get
        {
            return dayHours.Count > 1
                ? dayHours.Last().Hour - dayHours.First().Hour
                : 8;
        }
    }

    /// <summary>
    /// Scales the hour span to minutes, so 14 hours become 840.
    /// </summary>
    public float DayLengthInMinutes
    {
        get { return DayLengthInHours*60; }
    }

    [SerializeField]
    public float ThersholdToActivateDestroyChance = 25f;

    [SerializeField]
    public float DestroyChance = 80f;

    [SerializeField]
    public float DestroyTimeCheck = 1f;

    [SerializeField]
    public List<DestructibleActionDefaults> destructibleDefaultValues = new List<DestructibleActionDefaults>();



    [SerializeField]
    public List<DestructibleStatesInfo> destructibleStatesInfo = new List<DestructibleStatesInfo>();

    public int SmellOfBurningID = 999;

    public float RepairBaseValuePerTick = 10;
    public float CostPerPerpercentage = 5;

    /// <summary>
    /// Write-only: assigning pushes the value to each active HingeDestructable loaded at that
    /// moment, and doors created afterwards keep their own value.
    /// </summary>
    public float damagePerDoorAction
    {
        set
        {
            var doors = GameObject.FindObjectsOfType<HingeDestructable>();
            foreach (var hingeDestructable in doors)
            {
                hingeDestructable.damagePerDoorAction = value;
            }
        }
    }

	/// <summary>
	/// Converts notificationActiveTime from milliseconds to seconds, so 2500 becomes 2.5.
	/// </summary>
	[HideInInspector]
	public float NotificationDuration { get { return notificationActiveTime * 0.001f; } }

    public float PercentageConditionNeededToStopRepair = 80;

    public float ThermalsUnderAverageCut = 0.25f;
    public float ThermalsAboveAverageCut = 0.75f;
    public float ThermalsInAveragePeriodCut = 0.05f;

    public float maxMargin = 2f;
    public float minMargin = 0.25f;

    /// <summary>
    /// Paired with realizationTimeWeight so that the two add up to 1 whenever either property
    /// setter accepts a value.
    /// </summary>
    [SerializeField, HideInInspector]
    float qualityWeight;
    [SerializeField, HideInInspector] 
    float realizationTimeWeight;

    [SerializeField]
    public DishComponentInfos dishCompInfos;


    #region Editor

    /// <summary>
    /// Sets each entry's Level to its list index and its minimum experience to 0, then 1000, then
    /// double the previous threshold; five entries get 0, 1000, 2000, 4000 and 8000.
    /// </summary>
    [ContextMenu("Setup levels")]
    public void SetupLevels()
    {
        for (int i = 0; i < ExperienceLevelsThreshold.Count; i++)
        {
            if (i == 0)
            {
                ExperienceLevelsThreshold[i].LevelMinExp = 0;
            }
            else if (i == 1)
            {
                ExperienceLevelsThreshold[i].LevelMinExp = 1000;
            }
            else
            {
                ExperienceLevelsThreshold[i].LevelMinExp = ExperienceLevelsThreshold[i - 1].LevelMinExp*2;
            }
            ExperienceLevelsThreshold[i].Level = i;
        }
    }

    #endregion

    #region Fames
    public int GetFameLevelNumber(int famePoints)
    {
        // Assumes fameInfos is non-empty and sorted by ascending minFame; at or above the last
        // threshold the result is that entry's level field, not its index.
        if (famePoints >= fameInfos[fameInfos.Count - 1].minFame)
        {
            return fameInfos[fameInfos.Count - 1].level;
        }

        // Below the last threshold, the result is the index just before the first entry whose
        // minFame exceeds the points: thresholds 0, 100 and 300 map 150 to 1, and points below the
        // first threshold give -1.
        for (int i = 0; i < fameInfos.Count; i++)
        {
            if (famePoints < fameInfos[i].minFame)
            {
                return i - 1;
            }
        }
        return -1;
    }

    /// <summary>
    /// Setting either weight also sets the other to its complement, so 0.3 here leaves
    /// QualityWeight at 0.7.
    /// </summary>
    public float RealizationTimeWeight
    {
        get
        {
            return realizationTimeWeight;
        }
        set
        {
            // A value whose magnitude is above 1 is ignored, and both weights stay as they were.
            if (Mathf.Abs(value) > 1)
            {
                return;
            }
            // Negative values down to -1 pass the check and are clamped to 0, which gives the
            // other weight 1.
            float newValue = Mathf.Clamp(value, 0, 1f);
            realizationTimeWeight = newValue;
            qualityWeight = 1f - newValue;
        }
    }

    public float QualityWeight
    {
        get
        {
            return qualityWeight;
        }
        set
        {
            if (Mathf.Abs(value) > 1)
            {
                return;
            }
            float newValue = Mathf.Clamp(value, 0, 1f);
            realizationTimeWeight = 1f - newValue;
            qualityWeight = newValue;
        }
    }

    #endregion

    #region DAY TIME

    /// <summary>
    /// Gets duration in hours of particular day phase type.
    /// </summary>
    /// <param name="dayType">Day phase type.</param>
    public float GetDayTypeTimeDurationInHours(DayTimeType dayType)
    {
        // Finds the first entry of the requested type that has a successor and returns the gap to
        // the next entry's hour, so list order defines phase lengths; a type that is missing, or
        // found only as the last entry, yields 1.
        for (int i = 0; i < dayHours.Count; i++)
        {
            if (dayHours[i].dayType == dayType && i < dayHours.Count - 1)
            {
                return dayHours[i + 1].Hour - dayHours[i].Hour;
            }
        }
        return 1;
    }


    /// <summary>
    /// Gets type of day phase at given hour.
    /// </summary>
    /// <param name="hour">Hour in day.</param>
    public DayTimeType GetDayPhaseOfTime(float hour)
    {
        var currentTime = 0f;
        var currentType = DayTimeType.Preparation;
        // Walks every DayTimeType value and keeps the one with the latest start hour not after the
        // given hour; a start hour equal to the current best replaces it, so later enum values win
        // ties.
        foreach (DayTimeType dayType in Enum.GetValues(typeof(DayTimeType)))
        {
            // Types absent from dayHours report hour 0, so they can be chosen for early hours.
            var dayTypeTimeHour = GetDayTypeTimeHour(dayType);
            // With one type starting at 8 and another at 12, hour 10 returns the first and hour 12
            // the second.
            if (hour >= dayTypeTimeHour && dayTypeTimeHour >= currentTime)
            {
                currentType = dayType;
                currentTime = dayTypeTimeHour;
            }
        }

        return currentType;
    }

    /// <summary>
    /// Gets hour for particular day hour type.
    /// </summary>
    /// <param name="dayType">Day phase type.</param>
    public int GetDayTypeTimeHour(DayTimeType dayType)
    {
        // Uses the first entry of the matching type; a type with no entry gives 0.
        var timeInfo = dayHours.FirstOrDefault(d => d.dayType == dayType);
        if (timeInfo != null)
        {
            return timeInfo.Hour;
        }
        return 0;
    }

    #endregion

    #region Experience
    /// <summary>
    /// Gets the player's level of experience.
    /// </summary>
    /// <param name="experience">Experience.</param>
    public int GetExperienceLevel(int experience)
    {
        // Experience at or above the last threshold is capped here at the top level.
        if (ExperienceLevelsThreshold.Last().LevelMinExp <= experience)
        {
            return ExperienceLevelsThreshold.Last().Level;
        }

        // Finds the first threshold above the experience and steps one level down, so with
        // thresholds 0, 1000 and 2000, a total of 1500 yields level 1; a negative total stops at
        // level 0 and yields 0.
        var level = ExperienceLevelsThreshold.FirstOrDefault(d => d.LevelMinExp > experience);
        if (level != null && level.Level > 0)
        {
            return level.Level - 1;
        }
        return 0;
    }

    /// <summary>
    /// Gets the experience for exact level.
    /// </summary>
    /// <param name="level">Level.</param>
    public int GetExperienceForLevel(int level)
    {
        var info = ExperienceLevelsThreshold.FirstOrDefault(d => d.Level == level);
        return info.LevelMinExp;
    }

    #endregion

    /// <summary>
    /// Matches on the level field rather than on list position; List.Find returns null when no
    /// entry has that level.
    /// </summary>
    public FameInfo GetFameLevelInfo(int value)
    {
        return fameInfos.Find(ei => ei.level == value);
    }




    /// <summary>
    /// Both range ends are inclusive and the first matching entry wins, so overlapping ranges
    /// resolve by list order; points in no range give 0 stars.
    /// </summary>
    public int GetStars(float points)
    {
        foreach (PointsToStar pointsToStar in pointsToStars)
        {
            if (points >= pointsToStar.min && points <= pointsToStar.max)
            {
                return pointsToStar.star;
            }
        }

        return 0;
    }

    public float 
        GetPenalty(float quantityRatio, bool additional)
    {
        // The flag picks the additional table. Min is inclusive and max exclusive, so a ratio
        // exactly at max falls to the next range, and a ratio in no range gives 0.
        foreach (QuantityRatioToPenalty quantityRatioToPenalty in additional ? quantityRatioToPenaltyAdditional : quantityRatioToPenalty)
        {
            if (quantityRatio >= quantityRatioToPenalty.min && quantityRatio < quantityRatioToPenalty.max)
            {
                return quantityRatioToPenalty.penalty;
            }
        }

        return 0;
    }

    public int GetContestExperince(int position)
    {
        // Takes the first reward whose place is at or after the finishing position, so entries
        // must be ordered by place: with places 1, 2 and 3, position 2 gets the second entry and
        // position 5 falls back to ContestBasicExperience.
        var matchingPlace = contestExperienceRewards.FirstOrDefault(d => position <= d.place);
        if (matchingPlace != null)
        {
            return matchingPlace.experienceGained;
        }

        return ContestBasicExperience;
    }

    [Serializable]
    public class PointsToStar
    {
        public int star;
        public float min;
        public float max;
    }

    /// <summary>
    /// SetupLevels makes Level equal the list index, and GetExperienceLevel's one-level step down
    /// relies on that.
    /// </summary>
    [Serializable]
    public class LevelsInfo
    {
        public int Level;
        public int LevelMinExp;
        public bool UnlockPerk;
        public bool UnlockDecoration;
        public List<int> DecorationIDs;
    }

    [Serializable]
    public class DecorationCost
    {
        public KitchenDecoration.DecorationType type;
        public int[] cost;
    }

    [Serializable]
    public class QuantityRatioToPenalty
    {
        public float penalty;
        public float min;
        public float max;
    }


    public List<int> CountOfRequireRecipes = new List<int> { 4, 6, 9, 12, 16, 25 };

    #region Unlock a new recipe

    public float MaxRecipesCountInUnlockRecipeAtEndDayManager = 3f;

    #endregion


    #region Stricks & Fame

    public float MinimalStarCountForStrike = 8f;
    public float MinimalStrikeCounterForAddFame = 1f;

    #endregion
}
