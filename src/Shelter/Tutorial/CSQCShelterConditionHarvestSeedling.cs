/*
 * Finishes when exactly the configured number of seedlings have been harvested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.Quests;
using Shelter.Farm;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionHarvestSeedling : CSQuestCondition
    {
        [SerializeField]
        private int numberOfSeedlingsToHarvest = 0;

        private IEnumerable<Seedling> seedlings = null;

        [ContextMenu("Apply")]
        public override void Apply()
        {
            base.Apply();
            // Only seedlings present now are counted later; ones created after Apply are never
            // seen.
            seedlings = FindObjectsOfType<Seedling>();
        }

        public override bool Check()
        {
            // The count must match exactly: with a target of 2, a third harvest makes the check
            // fail again.
            var result = numberOfSeedlingsToHarvest == seedlings.Count(seedlingData => seedlingData.Grown.AlreadyHarvested);
            if (result)
                InvokeOnAnyQuestFinished();

            return result;
        }
    }
}
