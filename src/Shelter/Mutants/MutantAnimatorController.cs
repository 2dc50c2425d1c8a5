/*
 * Forwards the end of the got-hit animation to the linked Mutant so it resumes moving.
 */
using UnityEngine;

namespace Shelter.Mutants
{
    public class MutantAnimatorController : MonoBehaviour
    {
        [SerializeField] private Mutant targetMutant;
        
        public void NotifyGotDamageAnimationFinished()
        {
            targetMutant.NotifyGotDamageAnimationFinished();
        }
    }
}
