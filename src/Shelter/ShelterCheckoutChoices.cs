/*
 * Records what a dish was assigned to at checkout: a faction, and either a special order or a dish
 * quest requirement with an assignment number. Each constructor fills one of these cases. GetSave
 * turns the objects into a faction id and list indices, using -1 for absent, and the Save
 * constructor resolves them back through the factions service.
 */
using Newtonsoft.Json;
using Shelter.Requirements;
using UnityEngine;
using LanleTix;

namespace Shelter
{
    public class ShelterCheckoutChoices
    {
        public ShelterFaction Faction { get; }
        public FactionOrder SpecialOrder { get; private set; }
        /// <summary>
        /// The quest comes from the requirement's owner, so the two can't disagree.
        /// </summary>
        public FactionQuest FactionQuest => QuestRequirement?.Owner;
        public FactionQuestRequirement QuestRequirement { get; private set; }
        public int AssignmentNumber { get; private set; }

        /// <summary>
        /// The order must be non-null, because its Faction is read at once.
        /// </summary>
        public ShelterCheckoutChoices(FactionOrder specialOrder)
        {
            Faction = specialOrder.Faction;
            this.SpecialOrder = specialOrder;
        }
        
        /// <summary>
        /// Faction only, so SpecialOrder and QuestRequirement stay null and AssignmentNumber stays
        /// 0.
        /// </summary>
        public ShelterCheckoutChoices(ShelterFaction faction)
        {
            Faction = faction;
        }

        public ShelterCheckoutChoices(FactionQuestRequirement requirement, int assignmentNumber)
        {
            Faction = requirement.Owner.Faction;
            this.QuestRequirement = requirement;
            this.AssignmentNumber = assignmentNumber;
        }
        
        /// <summary>
        /// Loading resolves against the current faction data. Any failed lookup logs an error and
        /// returns early, leaving the remaining fields at their defaults.
        /// </summary>
        public ShelterCheckoutChoices(Save save)
        {
            Faction = Game.CurrentShelterGameService.FactionsService.GetFaction(save.factionId);
            if (Faction == null)
            {
                Debug.LogError($"Faction with id {save.factionId} not found, can't perform load on checkout dish.");
                return;
            }

            // An index out of range leaves SpecialOrder null with no log. For example, an id of 3
            // with two orders does this.
            if (save.specialOrderId >= 0 && Faction.Orders.Count > save.specialOrderId)
            {
                SpecialOrder = Faction.Orders[save.specialOrderId];
            }
            // AssignmentNumber is restored before the quest lookup, so it survives a quest that is
            // missing.
            AssignmentNumber = save.assignmentNumber;
            if (save.questId >= 0 && save.questRequirementId >= 0)
            {
                FactionQuest quest = null;
                    
                // The quest is saved by its Id, not by its position, so it is found by a linear
                // search over SortedQuests.
                for (int i = 0; i < Faction.SortedQuests.Count; i++)
                {
                    if (Faction.SortedQuests[i].Id != save.questId)
                    {
                        continue;
                    }
                    
                    quest = Faction.SortedQuests[i];
                    break;
                }
        
                if (quest == null)
                {
                    Debug.LogError($"Couldn't find quest with id {save.questId}, can't perform load on checkout dish.");
                    return;
                }
                        
                // A requirement index past the end leaves QuestRequirement null without logging.
                if (quest.Requirements.Count > save.questRequirementId)
                {
                    var requirement = quest.Requirements[save.questRequirementId];
                    // Only dish requirements are accepted. Any other kind is rejected and leaves
                    // QuestRequirement null.
                    if (!requirement.IsDishRequirement)
                    {
                        Debug.LogError("Invalid quest requirement, can't load assignment.");
                        return;
                    }
            
                    QuestRequirement = requirement;
                }
            }
        }

        /// <summary>
        /// Faction is get-only and is not copied, so this keeps its own faction.
        /// </summary>
        public void CopyValues(ShelterCheckoutChoices other)
        {
            this.QuestRequirement = other.QuestRequirement;
            this.SpecialOrder = other.SpecialOrder;
            this.AssignmentNumber = other.AssignmentNumber;
        }

        /// <summary>
        /// IndexOf gives -1 when SpecialOrder is null or not in the list. Together with the -1
        /// quest fallbacks, these values fail the &gt;= 0 checks on load and restore as null.
        /// </summary>
        public Save GetSave() => new (
            Faction.Id, 
            Faction.Orders.IndexOf(SpecialOrder), 
            FactionQuest?.Id ?? -1,
            QuestRequirement != null ? FactionQuest.Requirements.IndexOf(QuestRequirement) : -1,
            AssignmentNumber
        );
        
        
        /// <summary>
        /// Newtonsoft fills the public fields through the private parameterless constructor marked
        /// with JsonConstructor.
        /// </summary>
        [System.Serializable]
        public class Save
        {
            public int factionId;
            public int specialOrderId;
            public int questId;
            public int questRequirementId;
            public int assignmentNumber;

            [JsonConstructor]
            private Save() { }

            public Save(int factionId, int specialOrderId, int questId, int questRequirementId, int assignmentNumber)
            {
                this.factionId = factionId;
                this.specialOrderId = specialOrderId;
                this.questId = questId;
                this.questRequirementId = questRequirementId;
                this.assignmentNumber = assignmentNumber;
            }
        }
    }
}
