/*
 * Completes a faction quest step when the owning faction's radiation compares to a fixed value as
 * configured: equal, at least or at most. Progress is 1 or 0 and is recomputed on each radiation
 * change of the faction. It is not latched, so a later change can undo completion. Quest begin can
 * first force the faction's radiation to a set value.
 */
using System;
using LanleTix;

namespace Shelter.Requirements
{
    public class RadiationRequirement : FactionQuestRequirement
    {
        private readonly int value;
        private readonly ComparisonType comparisonType;
        /// <summary>
        /// A negative radiationToSet leaves the faction's radiation untouched at quest begin.
        /// </summary>
        private readonly int radiationToSet;

        public RadiationRequirement(FactionQuest owner, int value, ComparisonType comparisonType, int radiationToSet) :
            base(owner)
        {
            this.value = value;
            this.comparisonType = comparisonType;
            this.radiationToSet = radiationToSet;
            RequiredProgress = 1;
        }

        public override string LocalizedDescription => BuildDescription();
        public override bool IsDishRequirement => false;
        public ComparisonType ComparisonType => comparisonType;

        public override void OnQuestBegin()
        {
            // The explicit handler call after the optional set evaluates the current radiation at
            // once, rather than waiting for the next change event.
            Owner.Faction.RadiationChanged += Faction_RadiationChanged;

            if (radiationToSet >= 0)
            {
                Owner.Faction.Radiation = radiationToSet;
            }
            
            Faction_RadiationChanged(Owner.Faction, Owner.Faction.Radiation);
        }

        public override void OnQuestEnd()
        {
            Owner.Faction.RadiationChanged -= Faction_RadiationChanged;
        }

        protected override void OnActiveQuestLoad()
        {
            // Reloading an active quest only resubscribes; progress is not recomputed until the
            // next radiation change.
            Owner.Faction.RadiationChanged += Faction_RadiationChanged;
        }

        private void Faction_RadiationChanged(ShelterFaction faction, int radiation)
        {
            // Example: value 5 with LessEqual gives progress 1 at radiation 3 and 0 at radiation
            // 6. A comparison type outside the three cases leaves progress unchanged.
            switch (comparisonType)
            {
                case ComparisonType.Equal:
                    SetCompleted(radiation == value);
                    break;
                
                case ComparisonType.GreaterEqual:
                    SetCompleted(radiation >= value);
                    break;
                
                case ComparisonType.LessEqual:
                    SetCompleted(radiation <= value);
                    break;
            }
        }

        private void SetCompleted(bool completed)
        {
            Progress = completed ? 1 : 0;
        }

        private string BuildDescription()
        {
            // Each comparison has its own text key, filled with the orange faction name and value;
            // an unhandled type returns a fixed English fallback.
            switch (comparisonType)
            {
                case ComparisonType.GreaterEqual:
                    return string.Format(Localization.Get("shelter_checklist_campRadiation_above"),
                        Owner.Faction.GetLocalizedName().FormatColor(RecipesComponentData.RecipeDescription
                            .Colors[RecipesComponentData.TextColor.Orange]),
                        value.ToString().FormatColor(RecipesComponentData.RecipeDescription
                            .Colors[RecipesComponentData.TextColor.Orange]));

                case ComparisonType.LessEqual:
                    return string.Format(Localization.Get("shelter_checklist_campRadiation_below"),
                        Owner.Faction.GetLocalizedName().FormatColor(RecipesComponentData.RecipeDescription
                            .Colors[RecipesComponentData.TextColor.Orange]),
                        value.ToString().FormatColor(RecipesComponentData.RecipeDescription
                            .Colors[RecipesComponentData.TextColor.Orange]));

                case ComparisonType.Equal:
                    return string.Format(Localization.Get("shelter_checklist_campRadiation_equal"),
                        Owner.Faction.GetLocalizedName().FormatColor(RecipesComponentData.RecipeDescription
                            .Colors[RecipesComponentData.TextColor.Orange]),
                        value.ToString().FormatColor(RecipesComponentData.RecipeDescription
                            .Colors[RecipesComponentData.TextColor.Orange]));
                
                default:
                    return "Invalid radiation requirement";
            }
        }
    }
}
