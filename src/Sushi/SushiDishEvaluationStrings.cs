/*
 * Maps dish evaluation requirement types to localization ids for passed, failed and hint texts,
 * and keeps a list of generic comment ids. Each Try method finds the first record for the type and
 * returns an id only when that record's matching flag is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    [Serializable]
    public class SushiDishEvaluationStrings
    {
        [SerializeField] private List<RequirementRecord> requirementRecords;
        [SerializeField] private List<CommentRecord> genericCommentRecords;

        /// <summary>
        /// Returns the list itself rather than a copy, so callers can modify the stored records.
        /// </summary>
        public List<CommentRecord> GenericCommentRecords => genericCommentRecords;

        /// <summary>
        /// Returns false with a null id when no record exists or its passed flag is off. A set flag
        /// with a null id also returns false, because the result depends only on whether the id is
        /// null.
        /// </summary>
        public bool TryGetPassedRequirementLocId(DishEvaluation.RequirementType requirementType, out string stringLocId)
        {
            var requirement = requirementRecords.Find(x => x.RequirementType == requirementType);
            stringLocId = null;
            if (requirement != null
                && requirement.HasPassedString)
            {
                stringLocId = requirement.PassedStringLocId;
            }
            
            return stringLocId != null;
        }

        /// <summary>
        /// Same lookup as the passed variant, but using the failed flag and id.
        /// </summary>
        public bool TryGetFailedRequirementLocId(DishEvaluation.RequirementType requirementType, out string stringLocId)
        {
            var requirement = requirementRecords.Find(x => x.RequirementType == requirementType);
            stringLocId = null;
            if (requirement != null
                && requirement.HasFailedString)
            {
                stringLocId = requirement.FailedStringLocId;
            }
            
            return stringLocId != null;
        }

        /// <summary>
        /// Same lookup again, using the hint flag and id.
        /// </summary>
        public bool TryGetRequirementHintLocId(DishEvaluation.RequirementType requirementType, out string stringLocId)
        {
            var requirement = requirementRecords.Find(x => x.RequirementType == requirementType);
            stringLocId = null;
            if (requirement != null
                && requirement.HasHintString)
            {
                stringLocId = requirement.HintStringLocId;
            }
            
            return stringLocId != null;
        }

        /// <summary>
        /// Each has-flag lets a record leave its matching id unused, since the Try methods read an
        /// id only when its flag is on.
        /// </summary>
        [Serializable]
        public class RequirementRecord
        {
            [SerializeField] private DishEvaluation.RequirementType requirementType;
            [SerializeField] private bool hasPassedString;
            [SerializeField] private string passedStringLocId;
            [SerializeField] private bool hasFailedString;
            [SerializeField] private string failedStringLocId;
            [SerializeField] private bool hasHintString;
            [SerializeField] private string hintStringLocId;

            public DishEvaluation.RequirementType RequirementType => requirementType;

            public bool HasPassedString => hasPassedString;

            public string PassedStringLocId => passedStringLocId;

            public bool HasFailedString => hasFailedString;

            public string FailedStringLocId => failedStringLocId;

            public bool HasHintString => hasHintString;
            
            public string HintStringLocId => hintStringLocId;
        }

        /// <summary>
        /// Wraps a single localization id for a generic comment.
        /// </summary>
        [Serializable]
        public class CommentRecord
        {
            [SerializeField] private string locId;

            public string LocId => locId;
        }
    }
}
