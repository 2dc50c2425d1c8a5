/*
 * Kinds of view in the shelter handbook: quest, recipe and tutorial.
 */
namespace Shelter.Tutorial {
    
    public enum ShelterHandbookViewTypes {

        Quest,
        Recipe,
        Tutorial
    }
}
