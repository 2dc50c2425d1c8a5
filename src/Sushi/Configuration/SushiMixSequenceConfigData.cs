/*
 * Serializable list of mixing steps, each pairing a required count of successful mixes with a
 * target ingredient composition, addressed by step index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi.Configuration
{
    [Serializable]
    public class SushiMixSequenceConfigData
    {
        [Serializable]
        public class Record
        {
            [SerializeField]
            private int requiredMixSuccessCount;

            [SerializeField]
            private IngredientCompositionDefinition targetCompositionDefinition;

            #region Properties

            public int RequiredMixSuccessCount => requiredMixSuccessCount;
            public IngredientCompositionDefinition TargetCompositionDefinition => targetCompositionDefinition;

            #endregion
        }

        [SerializeField]
        private List<Record> mixingSequence;

        #region Properties

        public IReadOnlyList<Record> MixingSequence => mixingSequence;

        #endregion

        /// <summary>
        /// Indexes the list directly, so an index below 0 or at least MixingSequence.Count throws
        /// ArgumentOutOfRangeException. With three steps, only 0, 1 and 2 are valid.
        /// </summary>
        public IngredientCompositionDefinition GetDefinitionForStep(int index)
        {
            return mixingSequence[index].TargetCompositionDefinition;
        }
    }
}
