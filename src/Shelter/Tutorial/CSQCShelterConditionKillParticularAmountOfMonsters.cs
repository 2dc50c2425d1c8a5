/*
 * Counts deaths of one mutant type while enabled and passes once the count reaches the
 * requirement. It plugs into the cooking school task system instead of the quest condition base,
 * and reports each new count through ValueChanged for a counter display.
 */
using System;
using CS.CookingSchool;
using Shelter.Mutants;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionKillParticularAmountOfMonsters : MonoBehaviour, ICookSchoolTaskFinishCondition, ICookSchoolCounterElement
    {
        [SerializeField]
        private MutantType mutantType;
        [SerializeField, Min(0f)]
        private int requiredAmountOfKilledMutants;

        private int diedMutantCounter;

        public event Action<int> ValueChanged;

        private void OnEnable()
        {
            // Re-enabling starts the count again from zero.
            diedMutantCounter = 0;
            Mutant.MutantDied += MutantDied;
        }

        private void MutantDied(Mutant mutant)
        {
            if (mutant.mutantType == mutantType)
            {
                diedMutantCounter++;
                ValueChanged?.Invoke(diedMutantCounter);
            }
        }

        public bool Check()
        {
            return diedMutantCounter >= requiredAmountOfKilledMutants;
        }

        private void OnDisable()
        {
            Mutant.MutantDied -= MutantDied;
        }
    }
}
