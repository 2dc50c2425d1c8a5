/*
 * Editor asset with the settings for a quest requirement to hunt one mutant type.
 * CreateRuntimeRequirement hands them to a new MonsterHuntRequirement. Depending on
 * populationControl, the requirement is either a kill count or a population target.
 */
using UnityEngine;
using Shelter;

namespace Configuration {
using Shelter.Mutants;
using Shelter.Requirements;

[CreateAssetMenu(fileName = "MonsterHunt", menuName = "Shelter/Quest Requirement/Monster Hunt")]
public class MonsterHuntRequirementNode : QuestRequirementNode
{
    [SerializeField] private MutantType mutantType;
    [SerializeField] private int count;
    [Tooltip("If false the requirement is to kill a certain amount of creatures, otherwise it's about reducing " +
        "mutant population to a certain value.")]
    [SerializeField] private bool populationControl;
    [Tooltip("Mutant population will be set to this value on quest start if it is greater than current population.")]
    [SerializeField] private int populationToSet = -1;
    [Tooltip("Mutant type will have modified chance to spawn while quest with this requirement is active. Values " +
        "below 0 mean this is disabled.")]
    [SerializeField] private float spawnRateMultiplier = -1.0f;

    public override FactionQuestRequirement CreateRuntimeRequirement(Shelter.FactionQuest owner)
    {
        // Argument order differs from field order: spawnRateMultiplier is passed before
        // populationToSet, so both must stay in this order to match the constructor.
        return new MonsterHuntRequirement(
            owner, mutantType, count, populationControl, spawnRateMultiplier, populationToSet);
    }
}

}
