/*
 * Mutant kinds; None comes last, so the zero default is MutatedRat.
 */
namespace Shelter.Mutants {
    public enum MutantType {
        MutatedRat, MutatedArmadillo, MutatedVulture, None
    }
}
