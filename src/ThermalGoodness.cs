/*
 * Tracks how far a product has been cooked by each heating method and scores the result.
 * ThermalGoodness holds per-method multipliers and a list of areas; each area stores a point value
 * and a threshold flag per GoodnesType plus a visual value. ChangeValues pushes heat into every
 * area, active areas apply the under or over multiplier depending on whether that type has crossed
 * 120, and areas flagged for removal are dropped afterwards. The averages and GetScoreValue read
 * those point values back, and areas need their tg back-reference set via CreateArea, LoadArea,
 * InitAllAreas or Clone before they are heated.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

public static class GoodnessTypes
{
    /// <summary>
    /// Every GoodnesType value, read once; the loops over types below use this order, and its
    /// length is the divisor in AverageThermalGoodness.
    /// </summary>
    public static readonly GoodnesType[] Array = (GoodnesType[])System.Enum.GetValues(typeof(GoodnesType));
}

[Serializable]
public class ThermalGoodness
{
    /// <summary>
    /// Heat gain per unit of delta: the under value applies before an area's type crosses 120, the
    /// over value after. With 0.005, a delta of 1000 adds 5 points.
    /// </summary>
    public float underMultiplierBoil = 0.005f;
    public float overMultiplierBoil = 0.005f;
    public float underMultiplierFry = 0.005f;
    public float overMultiplierFry = 0.005f;
    public float underMultiplierBake = 0.005f;
    public float overMultiplierBake = 0.005f;
    public float underMultiplierDeepFry = 0.005f;
    public float overMultiplierDeepFry = 0.005f;
    public float underMultiplierGrilled = 0.005f;
    public float overMultiplierGrilled = 0.005f;
    public float underMultiplierMicrovawe = 0.005f;
    public float overMultiplierMicrovawe = 0.005f;
    [SerializeField, JsonProperty]
    private List<ThermalGoodnessArea> areas = new();
    [JsonIgnore]
    public List<ThermalGoodnessArea> Areas => areas;

    [SerializeField]
    public List<float> visualSteps;

    /// <summary>
    /// Human-readable breakdown, rebuilt from empty by each GetScoreValue call.
    /// </summary>
    public string ScoreValueLog;

    [Obsolete("use GetAverageVisualValue(GoodnesType) instead.")]
    [JsonIgnore]
    public float AverageVisualValue
    {
        get
        {
            var sum = 0f;
            if (areas.Count > 0)
            {
                for (var i = 0; i < areas.Count; i++)
                {
                    sum += areas[i].VisualValue;
                }

                // Divides by 2 as well as by the area count: two areas at 100 and 200 give 300 / 2
                // / 2 = 75.
                return sum / 2 / areas.Count;
            }

            return sum;
        }
    }

    public float GetThermalMultiplier(GoodnesType gt, bool over)
    {
        switch (gt)
        {
            case GoodnesType.ThermalBaking:
                return over ? overMultiplierBake : underMultiplierBake;
            case GoodnesType.ThermalBoiling:
                return over ? overMultiplierBoil : underMultiplierBoil;
            case GoodnesType.ThermalDeepFrying:
                return over ? overMultiplierDeepFry : underMultiplierDeepFry;
            case GoodnesType.ThermalFrying:
                return over ? overMultiplierFry : underMultiplierFry;
            case GoodnesType.ThermalGrilled:
                return over ? overMultiplierGrilled : underMultiplierGrilled;
            case GoodnesType.ThermalMicrowave:
                return over ? overMultiplierMicrovawe : underMultiplierMicrovawe;
            // Types without a thermal multiplier map to 0.
            default:
                return 0;
        }
    }


    [JsonIgnore]
    public float AverageThermalGoodness
    {
        get
        {
            var sum = 0f;
            foreach (var type in GoodnessTypes.Array)
            {
                sum += GetAverageValue(type);
            }

            // Every type counts in the divisor, including ones with no heat at all, which pull the
            // average down.
            return sum / GoodnessTypes.Array.Length;
        }
    }

    public KeyValuePair<GoodnesType, float> GetDominatingThermalGoodness()
    {
        // Only a strictly greater average replaces the current pick, so the earliest type wins
        // ties, and all-zero values return ThermalBoiling with 0.
        var max = 0f;
        var requiredType = GoodnesType.ThermalBoiling;
        foreach (var type in GoodnessTypes.Array)
        {
            var averageValue = GetAverageValue(type);
            if (averageValue > max)
            {
                max = averageValue;
                requiredType = type;
            }
        }

        return new KeyValuePair<GoodnesType, float>(requiredType, max);
    }

    public ThermalGoodnessArea LoadArea(ThermalAreaChecker areaChecker)
    {
        // Matches by stored checker id and links the area and checker to each other and the area
        // to this instance.
        ThermalGoodnessArea area = areas.Find(a => a.areaCheckerId == areaChecker.id);
        if (area != null)
        {
            area.tg = this;
            area.areaChecker = areaChecker;
            area.areaChecker.id = areaChecker.id;
            areaChecker.thermalArea = area;
        }

        return area;
    }

    public ThermalGoodnessArea LoadArea(int id)
    {
        ThermalGoodnessArea area = areas.Find(a => a.areaCheckerId == id);
        if (area != null)
        {
            area.tg = this;
        }

        return area;
    }

    public void InitAllAreas()
    {
        // tg is not serialized, so after loading, every area needs this back-reference before it
        // can be heated.
        areas.ForEach(x => x.tg = this);
    }

    public ThermalGoodnessArea CreateArea(bool defaultArea)
    {
        var area = new ThermalGoodnessArea
        {
            tg = this
        };

        // Existing default areas are removed whatever the flag, so after this call at most one
        // default area remains, the new one.
        areas.RemoveAll(t => t.defaultArea);
        areas.Add(area);

        if (defaultArea)
        {
            area.SetVisualValue(0);
            area.defaultArea = true;
            area.active = true;
        }

        return area;
    }

    /// <summary>
    /// Averages only areas whose point value is above 0: values 0, 50 and 100 give 75 here, while
    /// GetAverageValue gives 50. Values are read through GetPointValue, so they stay capped at 100
    /// until the threshold is met.
    /// </summary>
    public float GetAverageVisualValue(GoodnesType type)
    {
        var sum = 0f;
        var count = 0;
        foreach (var area in areas)
        {
            var pointValue = area.GetPointValue(type);
            if (pointValue > 0)
            {
                sum += pointValue;
                count++;
            }
        }

        if (count > 0)
        {
            return sum / count;
        }

        return 0;
    }

    public float GetSummarizedHeat()
    {
        float sum = 0;

        foreach (var type in GoodnessTypes.Array)
        {
            sum += GetAverageVisualValue(type);
        }

        return sum;
    }

    /// <summary>
    /// Counts every area, zeros included; returns 0 when there are no areas.
    /// </summary>
    public float GetAverageValue(GoodnesType type)
    {
        var sum = 0f;
        var count = 0;
        foreach (var area in areas)
        {
            sum += area.GetPointValue(type);
            count++;
        }

        if (count > 0)
        {
            return sum / count;
        }

        return 0;
    }
      
    /// <summary>
    /// Writes only the first areasCount areas, stopping early when the list is shorter.
    /// </summary>
    public void SetAverageValue(GoodnesType type, float value, int areasCount)
    {
        for(int i = 0; i < areasCount && i < areas.Count; i++)
        {
            areas[i].SetPointValue(type, value);
        }
    }    
      
    public void SetAverageValue(GoodnesType type, float value)
    {
        for(int i = 0; i < areas.Count; i++)
        {
            areas[i].SetPointValue(type, value);
        }
    }

    /// <summary>
    /// Returns a score clamped to 0..1 and rewrites ScoreValueLog; in the non-visual path it fills
    /// allThermalsResults with one entry per required type and one per unwanted type that scored
    /// above 0.
    /// </summary>
    public float GetScoreValue(List<GoodnessTypeValue> properTypes, out List<Recipes.Scoring.ThermalsReceivedScore> allThermalsResults, bool fromVisual = false)
    {
        allThermalsResults = new List<Recipes.Scoring.ThermalsReceivedScore>();

        ScoreValueLog = "";

        float scoreValue = 0;

        float penaltyValue = 0;

        if (fromVisual)
        {
            // The visual path compares the all-type average against 100 and applies no penalties;
            // its log line is labeled as boiling.
            float value = AverageThermalGoodness;

            scoreValue = GetScoreFromValue(value);

            ScoreValueLog += GoodnesType.ThermalBoiling.ToString() + ": Wanted: " + 100 + " Is: " + value + " Score = " + scoreValue + " \n";
        }
        else
        {
            // Each required type is weighted by its share of the summed required values: Boiling
            // 100 and Frying 50 weigh 2/3 and 1/3.
            var summarizedType = properTypes.Sum(p => p.reqValue);

            foreach (var property in properTypes)
            {
                var score = GetThermalScoreFromValue(property.goodnesType, property.reqValue);

                // Scores above Constants.Me.MistakeValueCheck count as a full 1.
                score = score > Constants.Me.MistakeValueCheck ? 1 : score;

                ScoreValueLog += property.goodnesType.ToString() + ": Wanted: " + property.reqValue + " Is: " + GetAverageValue(property.goodnesType) + " Score = " + score + " \n";

                allThermalsResults.Add(Recipes.Scoring.ThermalsReceivedScore.Set(property.goodnesType, score, Recipes.Scoring.ProductScoreOutcomeType.Bad));

                scoreValue += score * (property.reqValue / summarizedType);
            }

            // Every type not listed as required is scored against 100 and subtracted whole: an
            // unwanted type sitting at 30 in every area costs 0.3. With an empty required list the
            // score starts at 0 and only penalties apply.
            foreach (var item in GoodnessTypes.Array)
            {
                if (!properTypes.Any(p => p.goodnesType == item))
                {
                    var penaltyScore = GetThermalScoreFromValue(item);

                    if (penaltyScore > 0)
                    {
                        allThermalsResults.Add(Recipes.Scoring.ThermalsReceivedScore.Set(item, penaltyScore, Recipes.Scoring.ProductScoreOutcomeType.Unwanted));
                    }

                    ScoreValueLog += item.ToString() + " Unwanted! Penalty: " + penaltyScore + "\n";

                    penaltyValue = penaltyValue + penaltyScore;
                }
            }
        }

        ScoreValueLog += "\nScore Value = " + scoreValue + "\n";
        ScoreValueLog += "Score Penalties = " + penaltyValue + "\n";

        scoreValue -= penaltyValue;

        ScoreValueLog += "Product clamped score: " + Mathf.Clamp01(scoreValue) + "\n";

        return Mathf.Clamp01(scoreValue);
    }

    /// <summary>
    /// Scores each area separately and averages the scores, rather than scoring the averaged value;
    /// no areas gives 0.
    /// </summary>
    private float GetThermalScoreFromValue(GoodnesType gt, float preferredValue = 100f)
    {
        float sum = 0;
        int count = 0;
        foreach (var area in areas)
        {
            var value = area.GetPointValue(gt);

            var score = GetScoreFromValue(value, preferredValue);

            sum += score;
            count++;
        }

        if (count > 0)
        {
            return sum / count;
        }

        return 0;
    }

    private float GetScoreFromValue(float value, float preferredValue = 100)
    {
        if (value > preferredValue)
        {
            // 120 == 0.8 in scorering, -> 0,01 is the step for 20 heat / 0.8
            return Mathf.Clamp01(1 - (value - preferredValue) * 0.01f);
        }

        // At or below the preferred value the score is linear, 60 of 100 giving 0.6; the over
        // branch above drops a fixed 0.01 per point whatever preferredValue is.
        return value / preferredValue;
    }

    public void ChangeValues(float delta, GoodnesType thermalGoodnessType, bool createDefaultAreaIfInEditor = false)
    {
        List<ThermalGoodnessArea> remove = null;

        // When asked to, an empty list first gets a default, active area so the heat is not lost.
        if(areas.Count == 0 && createDefaultAreaIfInEditor)
        {
            CreateArea(true);
        }

        // Areas flagged for removal are collected and removed after the loop, because removing
        // from a list while a foreach walks it throws InvalidOperationException.
        foreach (var area in areas)
        {
            area.ChangeValues(delta, thermalGoodnessType, createDefaultAreaIfInEditor);

            if (area.remove)
            {
                if (remove == null)
                {
                    remove = new();
                }

                remove.Add(area);
            }
        }

        if(remove != null)
        {
            foreach(var area in remove)
            {
                areas.Remove(area);
                if(area.areaChecker != null)
                {
                    // The checker is prepared for burn-off before its GameObject is destroyed
                    // immediately.
                    area.areaChecker.PrepareBurnpartToDestroyByFire();
                    GameObject.DestroyImmediate(area.areaChecker.gameObject);
                }
            }
        }
    }

    public ThermalGoodness Clone()
    {
        // MemberwiseClone alone would share the area list, so areas are cloned one by one and
        // repointed to the copy; visualSteps and the other references stay shared with the
        // original.
        var ret = (ThermalGoodness)MemberwiseClone();

        ret.areas = new List<ThermalGoodnessArea>();
        foreach (var area in areas)
        {
            ret.areas.Add(area.Clone());
        }

        foreach (var area in ret.areas)
        {
            area.tg = ret;
        }

        return ret;
    }

    /// <summary>
    /// One heated region of a product; tg and areaChecker are runtime links marked NonSerialized,
    /// while areaCheckerId is what LoadArea matches on.
    /// </summary>
    public class ThermalGoodnessArea
    {
        [NonSerialized, JsonIgnore]
        public ThermalGoodness tg;
        [NonSerialized]
        public ThermalAreaChecker areaChecker;
        public int areaCheckerId;

        // have we surpassed the threshold for visual value?
        private bool visualThresholdMet;

        private float visualValue;

        private float visualValueRaw;

        public bool active;
        public bool defaultArea;

        public bool removeWhen200; //parts reaching 200 visual heat will be removed
        public bool remove; // if this is true, moisture/heat to value updating will clear it away

        [SerializeField, JsonRequired]
        private Dictionary<GoodnesType, float> pointValues;
        [SerializeField, JsonRequired]
        private Dictionary<GoodnesType, bool> thresholdMet;

        /// <summary>
        /// Reads as at most 100 until the visual threshold has been crossed; the setter writes the
        /// raw value without touching the flag or the 200 cap.
        /// </summary>
        public float VisualValue
        {
            get
            {
                if (!visualThresholdMet && visualValue > 100)
                {
                    return 100;
                }
                return visualValue;
            }
            set
            {
                visualValue = value;
            }
        }

        public ThermalGoodnessArea()
        {
            // Seeds 0 and false for every type so lookups by type work on a newly created area;
            // deserialization can then overwrite both dictionaries.
            if (pointValues == null)
            {
                pointValues = new();
                thresholdMet = new();
                foreach (var a in GoodnessTypes.Array)
                {
                    pointValues.Add(a, 0);
                    thresholdMet.Add(a, false);
                }
            }
        }

        /// <summary>
        /// Recomputes the flag from the new value: 150 marks the threshold and stays 150, 90 clears
        /// it, 250 marks it and is stored as 200.
        /// </summary>
        public void SetVisualValue(float value)
        {
            visualThresholdMet = false;

            visualValue = value;
            if (visualValue > 120)
            {
                visualThresholdMet = true;
            }

            if (visualValue > 200)
            {
                visualValue = 200;
            }
        }

        /// <summary>
        /// Same rule as SetVisualValue, applied to one type's point value.
        /// </summary>
        public void SetPointValue(GoodnesType type, float value)
        {
            thresholdMet[type] = false;

            pointValues[type] = value;
            if( pointValues[type] > 120 && ! thresholdMet[type])
            {
                thresholdMet[type] = true;
            }

            if(pointValues[type] > 200)
            {
                pointValues[type] = 200;
            }
        }

        /// <summary>
        /// Until the threshold is met, a stored 110 reads as 100; afterwards the stored value is
        /// returned unchanged.
        /// </summary>
        public float GetPointValue(GoodnesType type)
        {
            if (!thresholdMet[type])
            {
                return pointValues[type] > 100 ? 100 : pointValues[type];
            }

            return pointValues[type];
        }

        /// <summary>
        /// Does nothing for inactive areas. When the checker has a heat trigger, the passed delta
        /// is replaced by the trigger's heat times the simulation tick time.
        /// </summary>
        public void ChangeValues(float delta, GoodnesType thermalGoodnessType, bool isEditorHeating = false)
        {
            if (active)
            {
                if(areaChecker != null && areaChecker.currentHeatTrigger != null)
                {
                    delta = areaChecker.currentHeatTrigger.Heat * Game.KitchenServices.Stands.SimTickTime;
                }

                float slowMultiplier = 1;
                float hotMultiplier = 1;
                
                // Skill multipliers apply only outside editor heating: the slow multiplier scales
                // the over rate after the threshold, the hot multiplier the under rate before it.
                if (!isEditorHeating)
                {
                    slowMultiplier = SkillSystem.TryGetSkillStatic<SlowerGettingBurnt>(out var slowerSkill) ? slowerSkill.GetMultipler() : 1;
                    hotMultiplier = SkillSystem.TryGetPerkUnlockedStatic<HotGuy>(out var hotPerk) ? hotPerk.ThermalProcessingMultiplier : 1;
                }


                // This boiling formula remains the result for any type the switch does not list.
                var heatChange = delta * (thresholdMet[thermalGoodnessType] ? tg.overMultiplierBoil * slowMultiplier : tg.underMultiplierBoil * hotMultiplier);
                switch (thermalGoodnessType)
                {
                    case GoodnesType.ThermalBoiling:
                        heatChange = delta * (thresholdMet[thermalGoodnessType] ? tg.overMultiplierBoil * slowMultiplier : tg.underMultiplierBoil * hotMultiplier);
                        break;
                    case GoodnesType.ThermalFrying:
                        heatChange = delta * (thresholdMet[thermalGoodnessType] ? tg.overMultiplierFry * slowMultiplier : tg.underMultiplierFry * hotMultiplier);
                        break;
                    case GoodnesType.ThermalBaking:
                        heatChange = delta * (thresholdMet[thermalGoodnessType] ? tg.overMultiplierBake * slowMultiplier : tg.underMultiplierBake * hotMultiplier);
                        break;
                    case GoodnesType.ThermalMicrowave:
                        heatChange = delta * (thresholdMet[thermalGoodnessType] ? tg.overMultiplierMicrovawe * slowMultiplier : tg.underMultiplierMicrovawe * hotMultiplier);
                        break;
                    case GoodnesType.ThermalDeepFrying:
                        heatChange = delta * (thresholdMet[thermalGoodnessType] ? tg.overMultiplierDeepFry * slowMultiplier : tg.underMultiplierDeepFry * hotMultiplier);
                        break;
                    case GoodnesType.ThermalGrilled:
                        heatChange = delta * (thresholdMet[thermalGoodnessType] ? tg.overMultiplierGrilled * slowMultiplier : tg.underMultiplierGrilled * hotMultiplier);
                        break;
                }

                pointValues[thermalGoodnessType] = pointValues[thermalGoodnessType] + heatChange;
                if(pointValues[thermalGoodnessType] + heatChange < 0)
                {
                    pointValues[thermalGoodnessType] = 0;
                }

                // The first crossing of 120 snaps the value back to 100 and sets the flag, so 119
                // plus 3 gives 100, and later heat uses the over rate up to the 200 cap.
                if (pointValues[thermalGoodnessType] > 120 && ! thresholdMet[thermalGoodnessType])
                {
                    pointValues[thermalGoodnessType] = 100;
                    thresholdMet[thermalGoodnessType] = true;
                }

                if(pointValues[thermalGoodnessType] > 200)
                {
                    pointValues[thermalGoodnessType] = 200;
                }

                // Boiling raises the visual value only while it is at most 50, so boiling alone
                // stops after the step that passes 50, e.g. 49 plus 5 gives 54.
                if((thermalGoodnessType == GoodnesType.ThermalBoiling && visualValue <= 50) ||  thermalGoodnessType != GoodnesType.ThermalBoiling)
                {
                    visualValue += heatChange;
                }

                // Same one-time snap back to 100 as the point values.
                if (visualValue > 120 && !visualThresholdMet)
                {
                    visualValue = 100;
                    visualThresholdMet = true;
                }

                // Reaching the cap flags the area when removeWhen200 is set;
                // ThermalGoodness.ChangeValues then removes it and destroys its checker.
                if (visualValue > 200)
                {
                    visualValue = 200;
                    if (removeWhen200)
                    {
                        remove = true;
                    }
                }
            }
        }

        /// <summary>
        /// Raw stored value, without the 100 cap GetPointValue applies.
        /// </summary>
        public float GetGoodnesPointValue(GoodnesType gt)
        {
            return pointValues[gt];
        }

        /// <summary>
        /// Returns the first i with steps[i] &lt;= value &lt;= steps[i+1], assuming ascending
        /// steps: with steps 0, 50, 120, 200, a value of 80 gives 1. No match, or fewer than two
        /// steps, gives 0.
        /// </summary>
        private int GetVisualStep(out float visualValue)
        {
            visualValue =  VisualValue;
            for (int i = 0; i < tg.visualSteps.Count - 1; i++)
            {
                if (visualValue >= tg.visualSteps[i] && visualValue <= tg.visualSteps[i + 1])
                {
                    return i;
                }
            }

            return 0;
        }

        public float GetVisualStepPercent(out int step)
        {
            float visualValue;
            step = GetVisualStep(out visualValue);
            // Position inside the step: 80 in step 1 gives (80 - 50) / (120 - 50), about 0.43.
            if (tg.visualSteps.Count > step + 1)
            {
                return (visualValue - tg.visualSteps[step]) / (tg.visualSteps[step + 1] - tg.visualSteps[step]);
            }

            return 0;
        }

        public ThermalGoodnessArea Clone()
        {
            // New dictionaries make the copy's values independent; tg still points at the original
            // owner until ThermalGoodness.Clone repoints it.
            ThermalGoodnessArea ret = (ThermalGoodnessArea)MemberwiseClone();
            ret.visualValue = visualValue;
            ret.active = active;
            ret.pointValues = new Dictionary<GoodnesType, float>();
            ret.areaChecker = areaChecker;

            foreach (var a in pointValues)
            {
                ret.pointValues.Add(a.Key, a.Value);
            }

            ret.thresholdMet = new Dictionary<GoodnesType, bool>();

            foreach (var b in thresholdMet)
            {
                ret.thresholdMet.Add(b.Key, b.Value);
            }

            return ret;
        }

        public void Copy(ThermalGoodnessArea thermalGoodnessArea)
        {
            // Copies only the visual value, active flag and both dictionaries; the visual
            // threshold flag, ids, links and removal flags keep their current values.
            visualValue = thermalGoodnessArea.visualValue;
            active = thermalGoodnessArea.active;
            pointValues = new Dictionary<GoodnesType, float>();

            thresholdMet = new Dictionary<GoodnesType, bool>();

            foreach (var a in thermalGoodnessArea.pointValues)
            {
                pointValues.Add(a.Key, a.Value);
            }

            foreach (var a in thermalGoodnessArea.thresholdMet)
            {
                thresholdMet.Add(a.Key, a.Value);
            }
        }
    }
}
