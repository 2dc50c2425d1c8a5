/*
 * Tracks a faction quest goal about one mutant type in one of two modes. In hunt mode, each death
 * of that type adds one progress up to the required count. In population control mode, progress is
 * a single step: 1 while the type's population is at or below the required count, and 0 otherwise.
 * Death events are subscribed on quest begin and on loading an active quest, and unsubscribed on
 * quest end.
 */
using Shelter.Mutants;
using LanleTix;

namespace Shelter.Requirements
{
    /// <summary>
    ///     Represents a requirement for monster hunting in a faction quest
    /// </summary>
    public class MonsterHuntRequirement : FactionQuestRequirement
    {
        public MonsterHuntRequirement(FactionQuest owner, MutantType mutantType, int requiredCount, bool populationControl, float spawnRateMultiplier, int populationToSet) : base(owner)
        {
            RequiredCount = requiredCount;
            // Population control completes in one step, so its target is 1 whatever the count.
            RequiredProgress = populationControl ? 1 : requiredCount;
            MutantType = mutantType;
            PopulationControl = populationControl;
            SpawnRateMultiplier = spawnRateMultiplier;
            PopulationToSet = populationToSet;
        }
        
        public MutantType MutantType { get; }
        
        public bool PopulationControl { get; }

        public int RequiredCount { get; }

        public float SpawnRateMultiplier { get; }

        public int PopulationToSet { get; }
        
        public override string LocalizedDescription => BuildDescription();
        public override bool IsDishRequirement => false;

        public override void OnQuestBegin()
        {
            // The population is only raised to PopulationToSet, never lowered; a value of 0 or
            // less skips this.
            if (PopulationToSet > 0 && TemporalSingleton<ShelterMutantSpawnersManager>.Me.GetMutantPopulation(MutantType) < PopulationToSet)
            {
                TemporalSingleton<ShelterMutantSpawnersManager>.Me.SetMutantPopulation(MutantType, PopulationToSet);
            }
            
            Mutant.MutantDied += Mutant_MutantKilled;
        }

        public override void OnQuestEnd()
        {
            Mutant.MutantDied -= Mutant_MutantKilled;
        }

        protected override void OnActiveQuestLoad()
        {
            Mutant.MutantDied += Mutant_MutantKilled;
        }

        private void Mutant_MutantKilled(Mutant mutantKilled)
        {
            if (PopulationControl)
            {
                // Re-evaluated on every mutant death of any type, so progress can drop back to 0.
                // Example: with required 5, a population of 4 gives 1; a later reading of 6 gives
                // 0.
                if (TemporalSingleton<ShelterMutantSpawnersManager>.Me.GetMutantPopulation(MutantType) <= RequiredCount)
                {
                    Progress = 1;
                }
                else
                {
                    Progress = 0;
                }
                
                return;
            }
            
            if (mutantKilled.mutantType == MutantType)
            {
                // The clamp keeps extra kills from pushing progress past RequiredProgress.
                if (Progress < RequiredProgress)
                {
                    Progress++;
                }
            }
        }

        private string BuildDescription()
        {
            if (PopulationControl)
            {
                return string.Format(Localization.Get("shelter_checklist_population"),
                    Localization.Get(Mutant.GetNameLocId(MutantType)).FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]),
                    RequiredCount.ToString().FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]));
            }

            return string.Format(Localization.Get("shelter_checklist_hunt"),
                Localization.Get(Mutant.GetNameLocId(MutantType)).FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]));
        }
    }
}
