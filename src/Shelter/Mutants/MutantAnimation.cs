/*
 * Animation states a mutant can play, from idle and movement to falling, being hit and dying.
 */
namespace Shelter.Mutants {
    public enum MutantAnimation {
        Idle, Walk, Run, Died, LookingAround, Falling, HitGround, GotHit
    }
}
