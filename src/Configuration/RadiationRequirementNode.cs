/*
 * Editor asset for a quest requirement comparing faction radiation with a value. It can optionally
 * set the radiation when the quest is activated, and it passes these settings to a new
 * RadiationRequirement.
 */
using UnityEngine;

namespace Configuration
{
    using Shelter.Requirements;

    [CreateAssetMenu(fileName = "FactionRadiation", menuName = "Shelter/Quest Requirement/Faction Radiation")]
    public class RadiationRequirementNode : QuestRequirementNode
    {
        [Tooltip("Radiation comparison type. I.e. if you want a quest \"Reach at least 5 radiation\", select " +
            "\"Greater\" and set value to 4.")]
        [SerializeField] private ComparisonType comparisonType;
        [Tooltip("Radiation value to compare with.")]
        [SerializeField] private int value;
        [Tooltip("Set faction radiation to this value when quest is activated. Leave at -1 to ignore.")]
        [SerializeField] private int radiationToSet = -1;

        public override Shelter.FactionQuestRequirement CreateRuntimeRequirement(Shelter.FactionQuest owner)
        {
            // Arguments go in the order value, comparison type, radiation to set, which differs
            // from the field order.
            return new RadiationRequirement(owner, value, comparisonType, radiationToSet);
        }
    }
}
