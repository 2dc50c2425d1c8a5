/*
 * Base for special-order requirement generators. Each step receives the requirements generated so
 * far and returns new ones. Shared helpers draw random values, sample count curves and find
 * earlier requirements by type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow.SpecialOrders
{
    [System.Serializable]
    public abstract class RequirementsGeneratorStep : ScriptableObject
    {
        public abstract List<BakingSpecialOrderRequirement> CreateRequirementsInstances(List<BakingSpecialOrderRequirement> currentRequirements);

        protected float GetRandom01()
        {
            // UnityEngine.Random.Range with float bounds includes both 0 and 1.
            return Random.Range(0.0f, 1.0f);
        }

        protected int SampleProbabilityCurve(AnimationCurve probabilityCurve, int maxValue = int.MaxValue)
        {
            float randomProbability = GetRandom01();
            // Uses the random draw as the curve's x. For a linear curve from 0 to 3, a draw of 0.4
            // gives 1.2, which is rounded up to 2 and then capped at maxValue.
            return Mathf.Min(Mathf.CeilToInt(probabilityCurve.Evaluate(randomProbability)), maxValue);
        }

        protected float SampleProbabilityCurve(AnimationCurve probabilityCurve, float maxValue)
        {
            float randomProbability = GetRandom01();
            // Same sampling as above, without rounding up.
            return Mathf.Min(probabilityCurve.Evaluate(randomProbability), maxValue);
        }

        protected List<T> FindRequirements<T>(List<BakingSpecialOrderRequirement> requirements) where T : BakingSpecialOrderRequirement
        {
            List<T> result = new List<T>();
            foreach (var element in requirements)
            {
                if (element is T castedElement)
                {
                    result.Add(castedElement);
                }
            }
            return result;
        }

        protected T FindRequirement<T>(List<BakingSpecialOrderRequirement> requirements) where T : BakingSpecialOrderRequirement
        {
            // Returns the first match in list order, or null when no element has type T.
            foreach (var element in requirements)
            {
                if (element is T castedElement)
                {
                    return castedElement;
                }
            }
            return null;
        }
    }
}
