/*
 * Records how one product in a dish component scored on four aspects (taste, thermal treatment,
 * technical cut and temperature), each kept in its own detail object that derives from
 * ProductDetailedScoreBase. The taste and thermal details keep keyed lists of per-entry results.
 * The first entry added for a key wins, and later adds for that key are ignored.
 * ProductDetailedScore groups the four details. It either receives them through its setters or
 * builds all four in the failed state through FailAll, which drives each detail's Fail override
 * with the same requirements.
 */
using System.Collections.Generic;
using System.Linq;

namespace Recipes.Scoring
{
    public class ProductDetailedTasteScore : ProductDetailedScoreBase
    {
        /// <summary>
        /// Holds at most one entry per product ID, kept in insertion order, because
        /// AddTasteTakenScore is the only method that adds to it.
        /// </summary>
        private List<TasteTakenToExpected> tastes = new List<TasteTakenToExpected>();

        public IReadOnlyList<TasteTakenToExpected> Tastes => tastes;

        /// <summary>
        /// Despite the name, this replaces the current Score and ScoreWeight rather than adding to
        /// them.
        /// </summary>
        public void AddTasteScore(float score, float weight)
        {
            Score = score;
            ScoreWeight = weight;
        }

        /// <summary>
        /// Adds an entry only if none exists for the key. A second call with the same key keeps the
        /// first score and outcome.
        /// </summary>
        public void AddTasteTakenScore(int key, float score, ProductScoreOutcomeType outcomeType)
        {
            if (!tastes.Any(taste => taste.Key == key))
            {
                tastes.Add(TasteTakenToExpected.Set(key, score, outcomeType));
            }
        }

        /// <summary>
        /// Returns false when the product has no entry. Otherwise it compares floats exactly, so
        /// 0.3f does not match a stored 0.30000001f.
        /// </summary>
        public bool HasEqualTaste(int productId, float tasteValue)
        {
            var foundTaste = tastes.FirstOrDefault(taste => taste.Key == productId);

            return foundTaste != null && foundTaste.Value == tasteValue;
        }

        /// <summary>
        /// Builds a new list of the product IDs in insertion order, so callers can change it
        /// without touching the stored entries.
        /// </summary>
        public List<int> GetTakenFlavourIDCollection()
        {
            var result = new List<int>();

            tastes.ForEach(tasteTakenToExpected => { result.Add(tasteTakenToExpected.Key); });

            return result;
        }

        /// <summary>
        /// On a miss, tasteValue is set to 0 and the method returns false. This tells an absent
        /// product apart from one stored with value 0.
        /// </summary>
        public bool TryGetTasteValue(int productID, out float tasteValue)
        {
            tasteValue = 0;

            foreach (var tasteTakenToExpected in tastes)
            {
                if (tasteTakenToExpected.Key == productID)
                {
                    tasteValue = tasteTakenToExpected.Value;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns 0 for an absent product, which looks the same as a stored 0. Use
        /// TryGetTasteValue when the difference matters.
        /// </summary>
        public float GetTasteValue(int productID)
        {
            foreach (var tasteTakenToExpected in tastes)
            {
                if (tasteTakenToExpected.Key == productID)
                {
                    return tasteTakenToExpected.Value;
                }
            }

            return 0;
        }

        /// <summary>
        /// Takes the weight from the requirement and marks every required product as Missing with
        /// score 0. Products that already have an entry keep their earlier value, because
        /// AddTasteTakenScore skips existing keys.
        /// </summary>
        public override void Fail(DishComponentQualityRequirements requirement)
        {
            ScoreWeight = requirement.tasteWeight;
            foreach (var tasteDescription in requirement.tasteRequirements)
            {
                AddTasteTakenScore(tasteDescription.productID, 0f, ProductScoreOutcomeType.Missing);
            }

            base.Fail(requirement);
        }

        /// <summary>
        /// Sets Score to 1 and ScoreWeight to the weight (1 by default), then returns this so the
        /// call can be chained.
        /// </summary>
        public ProductDetailedTasteScore Max(float weight = 1.0f)
        {
            Score = 1.0f;
            this.ScoreWeight = weight;
            return this;
        }
    }

    public class ProductDetailedThermalScore : ProductDetailedScoreBase
    {
        /// <summary>
        /// Holds one entry per GoodnesType, following the same first-wins rule as the taste list.
        /// </summary>
        private List<ThermalsReceivedScore> thermals = new List<ThermalsReceivedScore>();

        public IReadOnlyList<ThermalsReceivedScore> Thermals => thermals;

        /// <summary>
        /// Returns the stored types in insertion order as a new list.
        /// </summary>
        public List<GoodnesType> GetGoodnessTypes()
        {
            var result = new List<GoodnesType>();

            thermals.ForEach(thermalsReceivedScore => { result.Add(thermalsReceivedScore.Key); });

            return result;
        }

        public void AddThermalAction(GoodnesType type, float value, ProductScoreOutcomeType scoreType)
        {
            if (!thermals.Any(thermal => thermal.Key == type))
            {
                thermals.Add(ThermalsReceivedScore.Set(type, value, scoreType));
            }
        }

        /// <summary>
        /// Copies entries from thermalActions without clearing the current ones. Types already
        /// present, or repeated in the input, keep their first value.
        /// </summary>
        public void SetThermalActionsScore(List<ThermalsReceivedScore> thermalActions)
        {
            foreach (var thermalActionsScore in thermalActions)
            {
                AddThermalAction(thermalActionsScore.Key, thermalActionsScore.Value, thermalActionsScore.ScoreOutcomeType);
            }
        }

        /// <summary>
        /// Returns 0 when the type has no entry, so a missing type cannot be told apart from a
        /// stored 0 here.
        /// </summary>
        public float GetGodnessTypeScore(GoodnesType godnessType)
        {
            foreach (var thermal in thermals)
            {
                if (thermal.Key == godnessType)
                {
                    return thermal.Value;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns false when the type is absent, and otherwise compares the floats exactly.
        /// </summary>
        public bool HasEqualThermalAction(GoodnesType type, float value)
        {
            var foundTaste = thermals.FirstOrDefault(taste => taste.Key == type);

            return foundTaste != null && foundTaste.Value == value;
        }

        /// <summary>
        /// Marks each cooking type the requirements list as Missing with value 0. If the list
        /// repeats a goodness type, only one entry is added for it.
        /// </summary>
        public override void Fail(DishComponentQualityRequirements requirements)
        {
            ScoreWeight = requirements.thermalWeight;

            foreach (var type in requirements.cookingType)
            {
                AddThermalAction(type.goodnesType, 0f, ProductScoreOutcomeType.Missing);
            }

            base.Fail(requirements);
        }
    }

    public class ProductDetailedTechnicalScore : ProductDetailedScoreBase
    {
        public float ExpectedAmountOfProductTypeInComponent { get; private set; }
        public float ExpectedCut { get; private set; }
        public float CutInGrams { get; private set; }
        public ProductScoreOutcomeType ScoreOutcomeType { get; private set; }

        public void SetData(float expected, float achieved, ProductScoreOutcomeType scoreType,
            float expectedInComponent)
        {
            ExpectedCut = expected;
            CutInGrams = achieved;
            ScoreOutcomeType = scoreType;
            ExpectedAmountOfProductTypeInComponent = expectedInComponent;
        }

        public override void Fail(DishComponentQualityRequirements requirements)
        {
            // On failure, the achieved cut is recorded as -1, while the expected cut and the
            // component's target quantity come from the requirements.
            SetData(requirements.CutPartPerfectQuantity, -1f, ProductScoreOutcomeType.Missing, requirements.targetQuantity);
            ScoreWeight = requirements.technicalWeight;

            base.Fail(requirements);
        }
    }

    public class ProductDetailedTemperatureScore : ProductDetailedScoreBase
    {
        public float Temperature { get; private set; }
        public float ExpectedTemperature { get; private set; }
        public ProductScoreOutcomeType ScoreOutcomeType { get; private set; }

        public void SetTemperatures(float obtained, float expected, ProductScoreOutcomeType scoreType)
        {
            Temperature = obtained;
            ExpectedTemperature = expected;
            ScoreOutcomeType = scoreType;
        }

        public override void Fail(DishComponentQualityRequirements requirements)
        {
            // On failure, the obtained temperature is taken from the starting fluids temperature
            // in the global constants. The outcome is Bad, not Missing as in the other failed
            // details.
            SetTemperatures(Constants.Me.fluidInfos.StartingFluidsTemperature, requirements.goodTemperature, ProductScoreOutcomeType.Bad);
            ScoreWeight = requirements.temperatureWeight;

            base.Fail(requirements);
        }
    }

    /// <summary>
    /// All four detail properties stay null until FailAll or the matching setter assigns them.
    /// </summary>
    public class ProductDetailedScore
    {
        public int ProductID { get; private set; }
        public float ProductQuantity { get; private set; }
        public ProductDetailedTasteScore TasteDetails { get; private set; }
        public ProductDetailedThermalScore ThermalDetails { get; private set; }
        public ProductDetailedTechnicalScore TechnicalDetails { get; private set; }
        public ProductDetailedTemperatureScore TemperatureDetails { get; private set; }

        public ProductDetailedScore(int productID, float quantity)
        {
            this.ProductID = productID;
            this.ProductQuantity = quantity;
        }

        /// <summary>
        /// Creates new detail objects, so any details set earlier are replaced and not changed in
        /// place. Each detail then fails against the same requirements.
        /// </summary>
        public void FailAll(DishComponentQualityRequirements componentRequirement)
        {
            TasteDetails = new ProductDetailedTasteScore();
            TasteDetails.Fail(componentRequirement);

            ThermalDetails = new ProductDetailedThermalScore();
            ThermalDetails.Fail(componentRequirement);

            TechnicalDetails = new ProductDetailedTechnicalScore();
            TechnicalDetails.Fail(componentRequirement);

            TemperatureDetails = new ProductDetailedTemperatureScore();
            TemperatureDetails.Fail(componentRequirement);
        }

        /// <summary>
        /// Stores the reference as given, so later changes made through tasteData show here as
        /// well.
        /// </summary>
        public void SetTasteInfo(ProductDetailedTasteScore tasteData)
        {
            TasteDetails = tasteData;
        }

        public void SetThermalInfo(ProductDetailedThermalScore thermalData)
        {
            ThermalDetails = thermalData;
        }

        public void SetTechnicalnfo(ProductDetailedTechnicalScore technicalData)
        {
            TechnicalDetails = technicalData;
        }

        public void SetTemperatureInfo(ProductDetailedTemperatureScore temperatureData)
        {
            TemperatureDetails = temperatureData;
        }
    }
}
