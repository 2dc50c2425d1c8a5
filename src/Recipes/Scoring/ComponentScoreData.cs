/*
 * Serializable record of one component's final category scores and the weights used to combine
 * them, filled in by ComponentScoreCalculator.
 */
using System;

namespace Recipes.Scoring
{
    [Serializable]
    public class ComponentScoreData
    {
        public int ComponentID;
        
        /// <summary>
        /// Weighted combination of the four category scores below.
        /// </summary>
        public float finalScore;
        public float finalThermalScore;
        public float finalTechnicalScore;
        public float finalTasteScore;
        public float finalTemperatureScore;
        
        public float temperatureScoreWeight;
        public float thermalScoreWeight;
        public float technicalScoreWeight;
        public float tasteScoreWeight;
        public float componentWeight;

        public ComponentScoreData() { }
        
        /// <summary>
        /// Copies the ID and the four category weights; componentWeight and all scores stay at
        /// zero.
        /// </summary>
        public ComponentScoreData(DishComponentData dishComponent)
        {
            ComponentID = dishComponent.GeneratedID;
            tasteScoreWeight = dishComponent.tasteScoreWeight;
            technicalScoreWeight = dishComponent.technicalScoreWeight;
            thermalScoreWeight = dishComponent.thermalScoreWeight;
            temperatureScoreWeight = dishComponent.temperatureScoreWeight;
        }
    }
}
