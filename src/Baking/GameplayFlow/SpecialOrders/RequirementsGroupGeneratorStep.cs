/*
 * Picks a random number of distinct child steps, weighted by each step's occurrence probability.
 * The chosen steps run in the order they appear in availableSteps, and all their requirements are
 * returned together. The count comes from stepCountProbabilityCurve, capped at the number of
 * available steps.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow.SpecialOrders
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "RequirementsGroupGeneratorStep", menuName = "Baking/Special Orders/Special/Requirements Group Step")]
    public class RequirementsGroupGeneratorStep : RequirementsGeneratorStep
    {
        [Header("Order in list specify execution order of steps.")]
        [SerializeField] private List<GeneratorStepData> availableSteps;

        [SerializeField] private AnimationCurve stepCountProbabilityCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 3.0f);

        public override List<BakingSpecialOrderRequirement> CreateRequirementsInstances(List<BakingSpecialOrderRequirement> currentRequirements)
        {
            List<BakingSpecialOrderRequirement> result = new List<BakingSpecialOrderRequirement>();
            HashSet<GeneratorStepData> executedSteps = GetStepsToExecute();
            foreach (var step in availableSteps)
            {
                if (executedSteps.Contains(step))
                {
                    // Every chosen step sees currentRequirements together with the requirements
                    // produced earlier in this group.
                    List<BakingSpecialOrderRequirement> stepRequirements = new List<BakingSpecialOrderRequirement>(currentRequirements);
                    stepRequirements.AddRange(result);
                    result.AddRange(step.Requirement.CreateRequirementsInstances(stepRequirements));
                }
            }
            return result;
        }

        private HashSet<GeneratorStepData> GetStepsToExecute()
        {
            HashSet<GeneratorStepData> executedSteps = new HashSet<GeneratorStepData>();
            // With the default curve from 0 to 3, a draw of 0.5 asks for 2 steps and a draw of 0
            // asks for none.
            int stepsToExecute = SampleProbabilityCurve(stepCountProbabilityCurve, availableSteps.Count);
            float allStepsProbabilitiesSum = GetStepsProbabilitySum();
            Vector2[] stepsProbabilityBounds = new Vector2[availableSteps.Count];
            for (int i = 0; i < stepsProbabilityBounds.Length; i++)
            {
                // Weights are normalised into consecutive ranges. For example, weights 1, 1 and 2
                // sum to 4 and give the ranges [0,0.25), [0.25,0.5) and [0.5,1].
                float currentProbability = availableSteps[i].OccurrenceProbability / allStepsProbabilitiesSum;
                float previousProbabilitiesSum = i == 0 ? 0.0f : stepsProbabilityBounds[i - 1].y;
                // The last upper bound is set to exactly 1, so rounding in the running sum cannot
                // leave a gap at the top.
                float currentProbabilitiesSum = i == stepsProbabilityBounds.Length - 1 ? 1.0f : previousProbabilitiesSum + currentProbability;
                stepsProbabilityBounds[i] = new Vector2(previousProbabilitiesSum, currentProbabilitiesSum);
            }
            // Drawing repeats until enough distinct steps are chosen. A draw that lands on a step
            // already chosen adds nothing. A draw of exactly 1 also adds nothing, because it falls
            // in no range when the upper bound is exclusive.
            while (executedSteps.Count < stepsToExecute)
            {
                float probability = GetRandom01();
                GeneratorStepData foundStep = null;
                for (int i = 0; i < stepsProbabilityBounds.Length; i++)
                {
                    if (probability >= stepsProbabilityBounds[i].x && probability < stepsProbabilityBounds[i].y)
                    {
                        foundStep = availableSteps[i];
                    }
                }
                if (foundStep != null && !executedSteps.Contains(foundStep))
                {
                    executedSteps.Add(foundStep);
                }
            }
            return executedSteps;
        }

        private float GetStepsProbabilitySum()
        {
            float stepsProbabilityData = 0.0f;
            foreach (var step in availableSteps)
            {
                stepsProbabilityData += step.OccurrenceProbability;
            }
            return stepsProbabilityData;
        }

        /// <summary>
        /// Serialized pairing of a child step with its relative weight. The weights need not sum to
        /// 1, since each is divided by their total.
        /// </summary>
        [System.Serializable]
        private class GeneratorStepData
        {
            [SerializeField] private RequirementsGeneratorStep requirement;
            [SerializeField] private float occurrenceProbability;

            public RequirementsGeneratorStep Requirement => requirement;
            public float OccurrenceProbability => occurrenceProbability;
        }
    }
}
