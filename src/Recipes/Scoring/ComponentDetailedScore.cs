/*
 * Collects the per-product scoring results of one dish component. The calculator appends taste,
 * thermal, technical and temperature mistakes, log text and product details. It then calls
 * CalculateMistakes to merge the thermal, technical and missing-product mistakes into one list
 * keyed by Id and to sort the lists by score, and finally SetBasicData to attach the aggregate
 * scores. The Worst3 properties and ToString read these lists, so they give the lowest-scored
 * entries only once the lists are sorted. ToString also needs SetBasicData to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Recipes.Scoring
{
    public class ComponentDetailedScore
    {
        /// <summary>
        /// Applied after two values are added, so a merged Score or ScoreWeight becomes the mean of
        /// the old and new values.
        /// </summary>
        private static float SumRatio = 0.5f;
        public ComponentScoreData ComponentBasicData { get; private set; }
        
        /// <summary>
        /// Takes the first three entries in the current list order. After CalculateMistakes sorts
        /// ascending by Score these are the three lowest scores, and fewer are returned when the
        /// list is shorter.
        /// </summary>
        public WorstTaste[] Worst3Tastes =>   BadTastes.Take(3).ToArray();
        public WorstTechnic[] Worst3Technics =>   BadTechincs.Take(3).ToArray();
        public WorstTemperature[] Worst3Temperatures =>   BadTemperatures.Take(3).ToArray();
        public string GlobalLog;
        public string TasteLog;
        public string ThermalLog;
        public string TechnicalLog;
        public string TemperatureLog;
        public string ComponentName;
        public float ComponentWeight;

        /// <summary>
        /// Thermal mistakes are stored as WorstTechnic and are folded into BadTechincs by
        /// CalculateMistakes.
        /// </summary>
        public List<WorstTechnic> BadThermals;
        
        public List<WorstTaste> BadTastes;
        /// <summary>
        /// Before CalculateMistakes this holds only technical mistakes; afterwards it is replaced
        /// by the merged list, which also contains thermal and missing-product entries.
        /// </summary>
        public List<WorstTechnic> BadTechincs;
        public List<WorstTemperature> BadTemperatures;

        public List<ProductDetailedScore> productsDetails = new List<ProductDetailedScore>();

        /// <summary>
        /// Leaves the mistake lists null, so the Worst3 properties, ToString and CalculateMistakes
        /// throw until the lists are assigned.
        /// </summary>
        public ComponentDetailedScore()
        {
            
        }

        /// <summary>
        /// Uses "component_" plus the component's GeneratedID as the localization key for the
        /// display name, and creates empty mistake lists so the calculator can append to them.
        /// </summary>
        public ComponentDetailedScore(DishComponentData dishcomponent)
        {
            ComponentName = Localization.Get("component_" + dishcomponent.GeneratedID);
            InitMistakes();
        }

        private void InitMistakes()
        {
            BadTastes = new List<WorstTaste>();
            BadTechincs = new List<WorstTechnic>();
            BadTemperatures = new List<WorstTemperature>();
            BadThermals = new List<WorstTechnic>();
        }

        public void SetBasicData(ComponentScoreData data)
        {
            ComponentBasicData = data;
        }

        public void CalculateMistakes(ComponentScoreData scoreData, List<WorstTechnic> missingProducts)
        {
            // Distinct() is called without a comparer argument, so it uses the default equality of
            // these classes.
            BadThermals = BadThermals.Distinct().ToList(); 
            BadTastes = BadTastes.Distinct().ToList(); 
            BadTechincs = BadTechincs.Distinct().ToList();
            BadTemperatures = BadTemperatures.Distinct().ToList();

            var mergedTechnics = new List<WorstTechnic>();

            // Thermal mistakes are copied into new objects, so the in-place merging below changes
            // the copies and not the entries still held in BadThermals.
            foreach (var item in BadThermals)
            {
                mergedTechnics.Add(new WorstTechnic
                {
                    Id = item.Id,
                    ScoreWeight = item.ScoreWeight,
                    Score = item.Score,
                    BadTech = new BadTechnicDetails
                    {
                        BadKitchenApplianceValue = item.BadTech.BadKitchenApplianceValue,
                        BadlyChoopedPortionsValue = item.BadTech.BadlyChoopedPortionsValue,
                        UsedBadAmoutOfProductValue = item.BadTech.UsedBadAmoutOfProductValue,

                    }
                });
            }
            
            foreach (var item in BadTechincs)
            {
                // Find returns the first entry with the same Id, which may come from BadThermals
                // or from a technical entry added earlier by this same loop.
                var existingItem = mergedTechnics.Find(x => x.Id == item.Id);
                
                if (existingItem != null)
                {
                    // Score and weight become averages: a thermal entry with Score 0.4 merged with
                    // a technical one of 0.8 gives (0.4 + 0.8) * 0.5 = 0.6.
                    existingItem.ScoreWeight += item.ScoreWeight;
                    existingItem.ScoreWeight *= SumRatio;
                    existingItem.Score += item.Score;
                    existingItem.Score *= SumRatio;
                    // Each incoming detail value is clamped to 0..1 before being added, so a
                    // default of -1 contributes 0. Only the chopped-portion value is then halved;
                    // the other two stay as sums.
                    existingItem.BadTech.BadKitchenApplianceValue += Mathf.Clamp01(item.BadTech.BadKitchenApplianceValue);
                    existingItem.BadTech.BadlyChoopedPortionsValue += Mathf.Clamp01(item.BadTech.BadlyChoopedPortionsValue);
                    existingItem.BadTech.BadlyChoopedPortionsValue /= 2;
                    existingItem.BadTech.UsedBadAmoutOfProductValue += Mathf.Clamp01(item.BadTech.UsedBadAmoutOfProductValue);
                    continue;
                }

                mergedTechnics.Add(new WorstTechnic
                {
                    Id = item.Id,
                    ScoreWeight = item.ScoreWeight,
                    Score = item.Score,
                    BadTech = new BadTechnicDetails
                    {
                        BadKitchenApplianceValue = item.BadTech.BadKitchenApplianceValue,
                        BadlyChoopedPortionsValue = item.BadTech.BadlyChoopedPortionsValue,
                        UsedBadAmoutOfProductValue = item.BadTech.UsedBadAmoutOfProductValue,

                    }
                });
            }

            // Missing-product entries merge the same way, but only MissingProductValue is summed.
            // An entry created from a thermal or technical mistake still holds the default -1
            // there, so adding the calculator's -0.01 gives -1.01.
            foreach (var item in missingProducts)
            {
                var existingItem = mergedTechnics.Find(x => x.Id == item.Id);
                
                if (existingItem != null)
                {
                    existingItem.ScoreWeight += item.ScoreWeight;
                    existingItem.ScoreWeight *= SumRatio;
                    existingItem.Score += item.Score;
                    existingItem.Score *= SumRatio;
                    existingItem.BadTech.MissingProductValue += item.BadTech.MissingProductValue;
                    continue;
                }

                // New entries from this loop keep the -1 default in every other detail field.
                mergedTechnics.Add(new WorstTechnic
                {
                    Id = item.Id,
                    ScoreWeight = item.ScoreWeight,
                    Score = item.Score,
                    BadTech = new BadTechnicDetails()
                    {
                       MissingProductValue = item.BadTech.MissingProductValue
                    }
                });
            }
            
            // Taste and temperature lists are sorted only when they are non-empty and their first
            // entry's Id is not -1.
            var isTasteValid = BadTastes.Count > 0 && BadTastes.First().Id != -1;
            // Each flag is true when at least one merged entry has that detail value below 1.
            // Because details default to -1, any entry with that field unset already satisfies it.
            var isKitchenApplianceValueGood = mergedTechnics.Find(x => x.BadTech.BadKitchenApplianceValue < 1 && x.BadTech.BadKitchenApplianceValue!= 1) != null;
            var isCorectlyCuttedPortionGood = mergedTechnics.Find(x => x.BadTech.BadlyChoopedPortionsValue < 1 && x.BadTech.BadlyChoopedPortionsValue!= 1) != null;
            var isUsedBadAmountOfProductGood= mergedTechnics.Find(x => x.BadTech.UsedBadAmoutOfProductValue < 1 && x.BadTech.UsedBadAmoutOfProductValue!= 1) != null;
            var isUnwantedProductGood= mergedTechnics.Find(x => x.BadTech.UnwantedProductValue < 1 && x.BadTech.UnwantedProductValue!= 1) != null;
            var isMissingProductGood= mergedTechnics.Find(x => x.BadTech.MissingProductValue < 1 && x.BadTech.MissingProductValue!= 1) != null;
            var isTemperatureMistakeSet = BadTemperatures.Count > 0 && BadTemperatures.First().Id != -1;
            
            if (isTasteValid)
            { 
                // Ascending by Score, so the lowest scores come first for the Worst3 properties.
                BadTastes.Sort((WorstTaste WT1, WorstTaste WT2) =>  WT1.Score < WT2.Score ? -1 : 1);
            }

            if (isKitchenApplianceValueGood || isCorectlyCuttedPortionGood || isUsedBadAmountOfProductGood || isUnwantedProductGood || isMissingProductGood)
            {
                mergedTechnics.Sort((WorstTechnic WT1, WorstTechnic WT2) =>  WT1.Score < WT2.Score ? -1 : 1);
            }

            if (isTemperatureMistakeSet)
            { 
                BadTemperatures.Sort((WorstTemperature WT1, WorstTemperature WT2) =>  WT1.Score < WT2.Score ? -1 : 1);
            }

            // Replaces the technical list with the merged one; BadThermals keeps its own
            // deduplicated entries.
            BadTechincs = mergedTechnics;
        }


        /// <summary>
        /// Provides an Id-only comparer that can be passed to LINQ or collection constructors. Both
        /// arguments must be non-null, since Equals reads their Id directly.
        /// </summary>
        public abstract class RecipeMistakeBase : IEqualityComparer<RecipeMistakeBase>
        {
            public int Id;
            public float Score;
            public float ScoreWeight;

            public bool Equals(RecipeMistakeBase x, RecipeMistakeBase y)
            {
                return x.Id == y.Id;
            }

            public int GetHashCode(RecipeMistakeBase obj)
            {
                return obj.Id.GetHashCode();
            }
        }

        public class WorstTaste : RecipeMistakeBase
        {
            public TasteFaultReason Reason = TasteFaultReason.None;
        }

        public class WorstTechnic : RecipeMistakeBase
        {
            public BadTechnicDetails BadTech;
        }

        /// <summary>
        /// Builds a multi-line debug text: a header line, then a section per category with its
        /// weight and final score from ComponentBasicData and up to three worst entries.
        /// ComponentBasicData must be set, or this throws.
        /// </summary>
        public override string ToString()
        {
            var thisString = ComponentBasicData.ComponentID + ":" + ComponentName + "\n";
            
            thisString += "Taste: TasteWeight= " + ComponentBasicData.tasteScoreWeight + ", TasteScore= " + ComponentBasicData.finalTasteScore + ", Worst3Tastes:\n";
            foreach (var wors in Worst3Tastes)
            {
                if(wors != null)
                    thisString += "ID: " + wors.Id + ": Score=" + wors.Score + ", Reason=" + wors.Reason + ", TasteWeight=" + wors.ScoreWeight + "\n";
            }
            
            thisString += "Technical: TechnicalWeight= " + ComponentBasicData.technicalScoreWeight + ", TechnicalScore= " + ComponentBasicData.finalTechnicalScore + ", Worst3Technicks:\n";
            foreach (var wors in Worst3Technics)
            {
                // Entries without BadTech print ":-1:-1:-1:" in place of the detail string.
                if(wors != null)
                    thisString += "ID: " + wors.Id + ": Score=" + wors.Score + ", BadTech=" + (wors.BadTech != null ? wors.BadTech.ToString() : ":-1:-1:-1:")+ ", TasteWeight=" + wors.ScoreWeight + "\n";
            }

            thisString += "Temperature: TempretatureWeight= " + ComponentBasicData.temperatureScoreWeight + ", TemperatureScore= " + ComponentBasicData.finalTemperatureScore + ", Worst3Temperature:\n";
            foreach (var wors in Worst3Temperatures)
            {
                if(wors != null)
                    thisString += "ID: " + wors.Id + ": Score=" + wors.Score + ", Reason=" + wors.Reason + ", TasteWeight=" + wors.ScoreWeight + "\n";
            }

            return thisString;
        }
        

        /// <summary>
        /// Holds the detail values of one mistake, each starting at -1 until the scorer copies or
        /// sums a value into it.
        /// </summary>
        public class BadTechnicDetails
        {
            public float BadKitchenApplianceValue = -1f;
            public float UsedBadAmoutOfProductValue = -1f;
            public float BadlyChoopedPortionsValue = -1f;
            public float MissingProductValue = -1f;
            public float UnwantedProductValue = -1f;
            public float UnhealthyProductValue = -1f;
            public BadTechnicDetails()
            {
                
            }

            public override string ToString()
            {
                // Colon-separated values in declaration order, leaving out UnhealthyProductValue.
                return ":" + BadKitchenApplianceValue + ":" + UsedBadAmoutOfProductValue + ":" + BadlyChoopedPortionsValue + ":" + MissingProductValue + ":" + UnwantedProductValue + ":";
             
            }
        }

        public class WorstTemperature : RecipeMistakeBase
        {
            public TemperatureFaultReason Reason;
        }

        /// <summary>
        /// Ordered from too much, through Perfect, to too low, followed by None and Unwanted;
        /// WorstTaste defaults to None.
        /// </summary>
        public enum TasteFaultReason
        {
            CompletelyTooMuch,
            HighlyTooMuch,
            AverageTooMuch,
            LittleTooMuch,
            Perfect,
            LittleTooLow,
            AverageTooLow,
            HiglyTooLow,
            CompletelyTooLow,
            None,
            Unwanted
        }

        public enum TemperatureFaultReason
        {
            None,
            TooHot,
            TooCold
        }
    }
}
