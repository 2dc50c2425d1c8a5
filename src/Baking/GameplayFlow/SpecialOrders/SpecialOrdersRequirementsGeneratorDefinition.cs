/*
 * Builds a special order's requirement list by running the configured steps in list order. Each
 * step receives the requirements produced so far, so a later step can depend on an earlier one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow.SpecialOrders
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "BakingSpecialOrdersGeneratorDefinition", menuName = "Baking/Special Orders Requirements Generator Definition")]
    public class SpecialOrdersRequirementsGeneratorDefinition : ScriptableObject
    {
        [SerializeField] private List<RequirementsGeneratorStep> requirementsGeneratorSteps;

        public List<BakingSpecialOrderRequirement> GenerateRequirements()
        {
            List<BakingSpecialOrderRequirement> generatedRequirements = new List<BakingSpecialOrderRequirement>();
            foreach (RequirementsGeneratorStep step in requirementsGeneratorSteps)
            {
                // The step receives the live list; its results are appended only after it returns.
                generatedRequirements.AddRange(step.CreateRequirementsInstances(generatedRequirements));
            }
            return generatedRequirements;
        }
    }
}
