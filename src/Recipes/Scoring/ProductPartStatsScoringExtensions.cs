/*
 * Grades one product piece of a dish on four aspects (heat treatment, taste, cut size and
 * temperature) against the requirement it matched. Each public method returns a detailed score
 * object holding the weighted score and its weight, builds a log text, and fills a fault record
 * when that aspect falls short. GetOutcome turns a 0-1 score into perfect, good or bad for all of
 * them. GetTasteScore takes the weighted thermal score from GetThermalScore for the same
 * requirement, so the thermal score has to be computed first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Recipes.Scoring
{
    /// <summary>
    /// Scores one product of a dish against the requirement it matched. Every score is 0-1 before
    /// it is multiplied by the requirement's weight, so ComponentScoreCalculator can divide the
    /// summed scores by the summed weights.
    /// </summary>
    public static class ProductPartStatsScoringExtensions
    {
        /// <summary>
        /// Score of each taste band, from the perfect band outwards.
        /// </summary>
        private static readonly float[] tasteBandScores = { 1f, 0.75f, 0.5f, 0.25f, 0f };

        /// <summary>
        /// A score at or above the mistake threshold is perfect, at least half is good, less is bad.
        /// </summary>
        private static ProductScoreOutcomeType GetOutcome(float score01)
        {
            // The perfect check runs first, so if MistakeValueCheck is set at or below 0.5, no
            // score ever comes out as Good.
            if (score01 >= Constants.Me.MistakeValueCheck)
            {
                return ProductScoreOutcomeType.Perfect;
            }
            return score01 >= 0.5f ? ProductScoreOutcomeType.Good : ProductScoreOutcomeType.Bad;
        }

        /// <summary>
        /// The heat of the product against the cooking methods the requirement asks for. With no
        /// method asked for, a raw product is perfect and every method it went through is a penalty.
        /// </summary>
        public static ProductDetailedThermalScore GetThermalScore(this ProductPartStats stats, DishComponentQualityRequirements requirement, out ComponentDetailedScore.WorstTechnic badTechnic, out string log)
        {
            var result = new ProductDetailedThermalScore();
            badTechnic = null;

            // A null cookingType counts as an empty list, which leads to the raw-product rule
            // below.
            List<GoodnessTypeValue> wanted = requirement.cookingType ?? new List<GoodnessTypeValue>();
            List<ThermalsReceivedScore> thermals;
            float score = stats.thermalGoodness.GetScoreValue(wanted, out thermals);
            if (wanted.Count == 0)
            {
                // This replaces the value from GetScoreValue. For example, with no method asked
                // for and received thermals valued 0.3 and 0.2, the score is 1 - 0.5 = 0.5; values
                // that add up past 1 clamp to 0.
                score = Mathf.Clamp01(1f - thermals.Sum(t => t.Value));
            }

            var graded = new List<ThermalsReceivedScore>();
            foreach (var thermal in thermals)
            {
                // Unwanted actions keep their outcome; the others are graded by their own value.
                // With a threshold of 0.9, a value of 0.6 is Good and 0.4 is Bad.
                var outcome = thermal.ScoreOutcomeType == ProductScoreOutcomeType.Unwanted ? ProductScoreOutcomeType.Unwanted : GetOutcome(thermal.Value);
                graded.Add(ThermalsReceivedScore.Set(thermal.Key, thermal.Value, outcome));
            }
            result.SetThermalActionsScore(graded);
            // The score is 0-1 up to here and is weighted only now. A score of 0.8 with a weight
            // of 2 stores 1.6 out of 2.
            result.SetScore(score * requirement.thermalWeight, requirement.thermalWeight);

            log = "\n" + Localization.Get("product_" + stats.productID) + " thermal:\n" + stats.thermalGoodness.ScoreValueLog + "Thermal score: " + score + "\n";

            // badTechnic stays null unless the unweighted score is below the mistake threshold.
            if (score < Constants.Me.MistakeValueCheck)
            {
                badTechnic = new ComponentDetailedScore.WorstTechnic
                {
                    Id = stats.productID,
                    Score = score,
                    ScoreWeight = requirement.thermalWeight,
                    BadTech = new ComponentDetailedScore.BadTechnicDetails { BadKitchenApplianceValue = score }
                };
            }
            return result;
        }

        /// <summary>
        /// Each required taste is compared per gram with its target: inside the perfect band it
        /// scores 1, then 0.75 in the good band, 0.5 in the eatable band, 0.25 within twice the
        /// eatable band and 0 beyond. A taste nobody asked for scores 0. The mean is then scaled by
        /// the product's thermal score, since badly cooked food does not taste right.
        /// </summary>
        public static ProductDetailedTasteScore GetTasteScore(this ProductPartStats stats, DishComponentQualityRequirements requirement, float thermalScore, List<int> ignoredProducts, out List<ComponentDetailedScore.WorstTaste> worstTastes, out string log)
        {
            var result = new ProductDetailedTasteScore();
            worstTastes = new List<ComponentDetailedScore.WorstTaste>();
            log = "\n" + Localization.Get("product_" + stats.productID) + " taste:\n";

            // Tastes are condensed into a map from product ID to amount before any comparison.
            Dictionary<int, float> tastes = stats.CondenseTastes();
            // A zero or negative quantity is read as 1 gram so the division below cannot be by
            // zero; the amounts then count as totals.
            float grams = stats.quantity > 0f ? stats.quantity : 1f;
            float sum = 0f;
            int count = 0;

            foreach (var description in requirement.tasteRequirements)
            {
                float taken = 0f;
                foreach (var taste in tastes)
                {
                    // The main ID and every alternative of a requirement add up into one amount.
                    if (taste.Key == description.productID || description.alternativesProductIDs.Contains(taste.Key))
                    {
                        taken += taste.Value;
                    }
                }

                float perGram = taken / grams;
                float difference = perGram - description.targetTasteValuePerGram;
                bool tooMuch = difference > 0f;
                // The sign of the difference decides whether the over or under widths apply; an
                // exact match uses the under widths.
                float perfect = tooMuch ? description.TargetTastePerfectRangeOverPerGram : description.TargetTastePerfectRangeUnderPerGram;
                float good = tooMuch ? description.TargetTasteGoodRangeOverPerGram : description.TargetTasteGoodRangeUnderPerGram;
                float eatable = tooMuch ? description.TargetTasteEatableRangeOverPerGram : description.TargetTasteEatableRangeUnderPerGram;
                float distance = Mathf.Abs(difference);

                int band;
                // Example: target 2/g, under widths perfect 0.1, good 0.3, eatable 0.5, and an
                // actual 1.4/g. The distance is 0.6, which is past 0.5 but within 1.0, so the band
                // is 3 and the score is 0.25.
                if (distance <= perfect)
                    band = 0;
                else if (distance <= good)
                    band = 1;
                else if (distance <= eatable)
                    band = 2;
                else if (distance <= eatable * 2f)
                    band = 3;
                else
                    band = 4;

                float score = tasteBandScores[band];
                sum += score;
                count++;
                result.AddTasteTakenScore(description.productID, score, GetOutcome(score));
                log += description.productID + ": wanted " + description.targetTasteValuePerGram + "/g, is " + perGram + "/g, score " + score + "\n";

                if (band > 0)
                {
                    // Band 1 maps to LittleTooMuch or LittleTooLow, and each further band steps
                    // one enum value down from LittleTooMuch or up from LittleTooLow, so those
                    // enum members must stay in consecutive order.
                    var reason = tooMuch ? ComponentDetailedScore.TasteFaultReason.LittleTooMuch - (band - 1) : ComponentDetailedScore.TasteFaultReason.LittleTooLow + (band - 1);
                    worstTastes.Add(new ComponentDetailedScore.WorstTaste { Id = description.productID, Score = score, ScoreWeight = requirement.tasteWeight, Reason = reason });
                }
            }

            foreach (var taste in tastes)
            {
                // A taste is allowed if it is the product's own, the mixture, a required ID or
                // alternative, a possible wanted taste, or one of the ignored products.
                bool wanted = taste.Key == stats.productID
                    || taste.Key == Constants.Me.fluidInfos.MixtureID
                    || requirement.tasteRequirements.Any(d => d.productID == taste.Key || d.alternativesProductIDs.Contains(taste.Key))
                    || requirement.possibleWantedTastes.Contains(taste.Key)
                    || (ignoredProducts != null && ignoredProducts.Contains(taste.Key));
                // Zero or negative amounts are skipped even when the taste is not allowed.
                if (wanted || taste.Value <= 0f)
                {
                    continue;
                }

                // Each unwanted taste adds a 0 to the mean. Required scores of 1 and 0.5 plus one
                // unwanted taste give (1 + 0.5 + 0) / 3 = 0.5.
                count++;
                result.AddTasteTakenScore(taste.Key, 0f, ProductScoreOutcomeType.Unwanted);
                worstTastes.Add(new ComponentDetailedScore.WorstTaste { Id = taste.Key, Score = 0f, ScoreWeight = requirement.tasteWeight, Reason = ComponentDetailedScore.TasteFaultReason.Unwanted });
                log += taste.Key + ": unwanted taste, score 0\n";
            }

            // With no required and no unwanted taste, the taste score is 1.
            float tasteScore = count > 0 ? sum / count : 1f;
            // thermalScore is the weighted value, so dividing by thermalWeight brings it back to
            // 0-1. A thermal score of 1.2 out of 2 gives 0.6, and a taste mean of 0.5 becomes 0.3.
            // A zero thermal weight leaves the taste score unscaled.
            float thermal01 = requirement.thermalWeight > 0f ? Mathf.Clamp01(thermalScore / requirement.thermalWeight) : 1f;
            tasteScore *= thermal01;
            log += "Taste score: " + tasteScore + "\n";

            result.AddTasteScore(tasteScore * requirement.tasteWeight, requirement.tasteWeight);
            return result;
        }

        /// <summary>
        /// The grams of this piece against the cut the requirement expects: inside the small limits
        /// it is perfect (1), inside the big limits good (0.5), otherwise bad (0). Products that are
        /// not cut (liquids, spices, loose products) or requirements with no cut are perfect.
        /// </summary>
        public static ProductDetailedTechnicalScore GetTechnicalScore(this ProductPartStats stats, DishComponentQualityRequirements requirement, out ComponentDetailedScore.WorstTechnic badTechnic, out string log)
        {
            var result = new ProductDetailedTechnicalScore();
            badTechnic = null;

            // A missing limit, a perfect cut size of zero or less, or an uncut product type skips
            // the grams check.
            bool noCut = requirement.SmallTechnicalLimit == null || requirement.BigTechnicalLimit == null || requirement.CutPartPerfectQuantity <= 0
                || stats.type == ProductType.Liquid || stats.type == ProductType.Spice || stats.type == ProductType.LooseProduct;

            float score;
            ProductScoreOutcomeType outcome;
            if (noCut)
            {
                score = 1f;
                outcome = ProductScoreOutcomeType.Perfect;
                // With no cut, the expected piece size is recorded as 0.
                result.SetData(0f, stats.quantity, outcome, requirement.targetQuantity);
            }
            else
            {
                float grams = stats.quantity;
                // Small limits are checked first, so where they overlap the big ones the piece is
                // perfect. With small 20-30 and big 10-50, 25 g scores 1, 45 g scores 0.5 and 60 g
                // scores 0.
                if (grams >= requirement.SmallTechnicalLimit.X && grams <= requirement.SmallTechnicalLimit.Y)
                {
                    score = 1f;
                    outcome = ProductScoreOutcomeType.Perfect;
                }
                else if (grams >= requirement.BigTechnicalLimit.X && grams <= requirement.BigTechnicalLimit.Y)
                {
                    score = 0.5f;
                    outcome = ProductScoreOutcomeType.Good;
                }
                else
                {
                    score = 0f;
                    outcome = ProductScoreOutcomeType.Bad;
                }
                result.SetData(requirement.CutPartPerfectQuantity, grams, outcome, requirement.targetQuantity);
            }

            result.SetScore(score * requirement.technicalWeight, requirement.technicalWeight);
            log = "\n" + Localization.Get("product_" + stats.productID) + " cut: " + stats.quantity + " g, expected " + (noCut ? "no cut" : requirement.CutPartPerfectQuantity + " g") + ", score " + score + "\n";

            // A Good cut of 0.5 is still recorded as a fault whenever the mistake threshold is
            // above 0.5.
            if (score < Constants.Me.MistakeValueCheck)
            {
                badTechnic = new ComponentDetailedScore.WorstTechnic
                {
                    Id = stats.productID,
                    Score = score,
                    ScoreWeight = requirement.technicalWeight,
                    BadTech = new ComponentDetailedScore.BadTechnicDetails { BadlyChoopedPortionsValue = score }
                };
            }
            return result;
        }

        /// <summary>
        /// Inside the expected range the temperature is perfect; beyond it the score falls to 0 over
        /// one more temperature range. With checkGoodOrGreater a hotter product is never too hot.
        /// </summary>
        public static ProductDetailedTemperatureScore GetTemperatureScore(this ProductPartStats stats, DishComponentQualityRequirements requirement, out ComponentDetailedScore.WorstTemperature badTemperature, out string log)
        {
            var result = new ProductDetailedTemperatureScore();
            badTemperature = null;

            float temperature = stats.temperature;
            float distance = 0f;
            var reason = ComponentDetailedScore.TemperatureFaultReason.None;
            // A product below the minimum is too cold even when checkGoodOrGreater is set.
            if (temperature < requirement.MinExpectedTemperature)
            {
                distance = requirement.MinExpectedTemperature - temperature;
                reason = ComponentDetailedScore.TemperatureFaultReason.TooCold;
            }
            else if (temperature > requirement.MaxExpectedTemperature && !requirement.checkGoodOrGreater)
            {
                distance = temperature - requirement.MaxExpectedTemperature;
                reason = ComponentDetailedScore.TemperatureFaultReason.TooHot;
            }

            // A temperature range of zero or less falls back to 1 degree.
            float range = requirement.temperatureRange > 0f ? requirement.temperatureRange : 1f;
            // Example: minimum 60, range 20. At 50 degrees the distance is 10 and the score is
            // 0.5; at 40 or below the score is 0.
            float score = Mathf.Clamp01(1f - distance / range);
            var outcome = GetOutcome(score);

            // goodTemperature is recorded as the target, not the min-max bounds used for scoring.
            result.SetTemperatures(temperature, requirement.goodTemperature, outcome);
            result.SetScore(score * requirement.temperatureWeight, requirement.temperatureWeight);
            log = "\n" + Localization.Get("product_" + stats.productID) + " temperature: " + temperature + ", expected " + requirement.MinExpectedTemperature + "-" + requirement.MaxExpectedTemperature + ", score " + score + "\n";

            // Unlike the other aspects, a fault is recorded whenever the temperature is outside
            // the range, even if the score is still above the mistake threshold.
            if (reason != ComponentDetailedScore.TemperatureFaultReason.None)
            {
                badTemperature = new ComponentDetailedScore.WorstTemperature
                {
                    Id = stats.productID,
                    Score = score,
                    ScoreWeight = requirement.temperatureWeight,
                    Reason = reason
                };
            }
            return result;
        }
    }
}
