/*
 * Turns a dish's requirement results into GUI text by walking every RequirementType in enum order
 * and looking up localization ids in the evaluation strings config. Only requirements that were
 * checked are considered. Types with no configured id are skipped.
 */
using System;
using System.Collections.Generic;
using Sushi.DishEvaluation;

namespace Sushi.GUI
{
    public static class DishPresentationUtils
    {
        /// <summary>
        /// Cached once so the enum is not enumerated on every call; the order follows the enum's
        /// underlying values.
        /// </summary>
        private static readonly RequirementType[] RequirementTypes = (RequirementType[])Enum.GetValues(typeof(RequirementType));

        /// <summary>
        /// Returns only the first passed requirement's localized text, or an empty string when
        /// nothing passed or no passed requirement has text.
        /// </summary>
        public static string BuildPassedRequirementsString(RequirementsData requirementsData)
        {
            var dishEvaluationStrings = Game.Configurations.Sushi.DishEvaluation.Strings;
            foreach (var requirementType in RequirementTypes)
            {
                if (requirementsData.RequirementWasChecked(requirementType) &&
                    (requirementsData.RequirementCheckFailed(requirementType) == false) &&
                    dishEvaluationStrings.TryGetPassedRequirementLocId(requirementType,
                        out string passedRequirementLocId))
                {
                    return Localization.Get(passedRequirementLocId);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Same as the passed variant, but picks the first failed requirement.
        /// </summary>
        public static string BuildFailedRequirementsString(RequirementsData requirementsData)
        {
            var dishEvaluationStrings = Game.Configurations.Sushi.DishEvaluation.Strings;
            foreach (var requirementType in RequirementTypes)
            {
                if (requirementsData.RequirementWasChecked(requirementType) &&
                           requirementsData.RequirementCheckFailed(requirementType) &&
                           dishEvaluationStrings.TryGetFailedRequirementLocId(requirementType,
                               out string passedRequirementLocId))
                {
                    return Localization.Get(passedRequirementLocId);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Appends the raw, unlocalized ids of every failed requirement and does not clear
        /// targetList first.
        /// </summary>
        public static void GetFailedRequirementsLocIds(List<string> targetList, RequirementsData requirementsData)
        {
            var dishEvaluationStrings = Game.Configurations.Sushi.DishEvaluation.Strings;
            foreach (var requirementType in RequirementTypes)
            {
                if (requirementsData.RequirementWasChecked(requirementType) &&
                    requirementsData.RequirementCheckFailed(requirementType) &&
                    dishEvaluationStrings.TryGetFailedRequirementLocId(requirementType,
                        out string passedRequirementLocId))
                {
                    targetList.Add(passedRequirementLocId);
                }
            }
        }
    }
}
