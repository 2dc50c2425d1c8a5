/*
 * ScriptableObject asset describing one kind of mini challenge: a curve for how many cakes must
 * pass, and an ordered list of requirement definition assets. CreateMiniChallengeInstance asks
 * each requirement definition for a fresh requirement, in list order, and rolls the cake count.
 * The remaining methods let other code check, add and remove entries in that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "BakingMiniChallenge", menuName = "Baking/Mini Challenge")]
    public class BakingMiniChallengeDefinition : ScriptableObject
    {
        /// <summary>
        /// The default curve is flat at 1, so unless it is edited every challenge needs exactly one
        /// cake.
        /// </summary>
        [SerializeField]
        private AnimationCurve numberOfCakesToTestProbabilityCurve = AnimationCurve.Linear(0, 1f, 1f, 1f);
        [SerializeField]
        private List<BakingMiniChallengeRequirementDefinition> requirementDefinitions = new List<BakingMiniChallengeRequirementDefinition>();

        public IReadOnlyList<BakingMiniChallengeRequirementDefinition> RequirementDefinitions => requirementDefinitions;

        public BakingMiniChallenge CreateMiniChallengeInstance()
        {
            List<BakingMiniChallengeRequirement> challengeRequirements = new List<BakingMiniChallengeRequirement>();

            foreach(var requirementDefinition in requirementDefinitions)
            {
                challengeRequirements.Add(requirementDefinition.CreateRequirementInstance());
            }

            return new BakingMiniChallenge(Mathf.CeilToInt(numberOfCakesToTestProbabilityCurve.Evaluate(Random.Range(0f, 1f))), challengeRequirements);
        }

        public bool HasRequirementDefinition(BakingMiniChallengeRequirementDefinition requirementDefinition)
        {
            return requirementDefinitions.Contains(requirementDefinition);
        }

        public void AddRequirementDefinition(BakingMiniChallengeRequirementDefinition requirementDefinition)
        {
            requirementDefinitions.Add(requirementDefinition);
        }

        public void RemoveDefinition(BakingMiniChallengeRequirementDefinition requirementDefinition)
        {
            requirementDefinitions.Remove(requirementDefinition);
        }

        public void RemoveNullDefinitions()
        {
            // Unity's overloaded equality also treats destroyed assets as null, so missing or
            // destroyed references are dropped here too.
            requirementDefinitions.RemoveAll(element => element == null);
        }
    }
}
