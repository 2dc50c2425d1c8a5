/*
 * Drives a faction quest through activation, completion and disposal, with requirements built from
 * the quest's config nodes. The quest subscribes to each requirement's StateChanged and re-raises
 * it as RequirementStateChanged with itself attached. Completion notifies the requirements,
 * applies the config rewards, unlocks the faction achievement and may advance lore. Loc keys for
 * the name, descriptions and dialogue lines are built from the faction id and quest id. Saves
 * store the id, the state and one requirement save per requirement, matched back by list index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Shelter
{
    public class FactionQuest
    {
        public event Action<FactionQuest, FactionQuestRequirement> RequirementStateChanged;
        
        public int Id { get; }
        public ShelterFaction Faction { get; }
        public FactionQuestState State { get; private set; }
        public IReadOnlyList<FactionQuestRequirement> Requirements => requirements;
        
        /// <summary>
        /// A localisation key, not display text. For example, faction 2, quest 5 gives
        /// "shelter_quest_name_2_5".
        /// </summary>
        public string Name => $"shelter_quest_name_{Faction.Id}_{Id}";
        public string DescriptionActive => $"shelter_quest_descriptionActive_{Faction.Id}_{Id}";
        public string DescriptionCompleted => $"shelter_quest_descriptionCompleted_{Faction.Id}_{Id}";
        public List<string> RewardNames => questConfig.Rewards.Select(x=>x.LocId).ToList();
        public IReadOnlyList<Configuration.QuestRewardNode> Rewards => questConfig.Rewards;
        
        public int NpcId => questConfig.NpcId;

        public string AchievementID => questConfig.AchievementID;
        
        private readonly ShelterFactionConfigurationData.FactionQuestData questConfig;
        private readonly List<FactionQuestRequirement> requirements;
        
        public FactionQuest(ShelterFaction faction, ShelterFactionConfigurationData.FactionQuestData questConfig, int id)
        {
            Faction = faction;
            this.questConfig = questConfig;
            Id = id;

            requirements = new List<FactionQuestRequirement>(questConfig.Requirements.Count);
            foreach (Configuration.QuestRequirementNode node in questConfig.Requirements)
            {
                // A node that throws is logged and skipped. requirements can therefore hold fewer
                // entries than the config, which shifts the index match used by ApplySave.
                try
                {
                    FactionQuestRequirement r = node.CreateRuntimeRequirement(this);
                    r.StateChanged += Requirement_StateChanged;
                    requirements.Add(r);
                }
                catch
                {
                    Debug.LogError("Cannot create requirements for quest with id: " +id);
                }
            }
        }

        public void ActivateQuest()
        {
            // State is set before OnQuestBegin, so requirements see the quest as Active during
            // their begin hooks.
            State = FactionQuestState.Active;
            foreach (FactionQuestRequirement r in Requirements)
            {
                r.OnQuestBegin();
            }
        }

        public void CompleteQuest()
        {
            // State changes to Completed before the requirement end hooks, rewards, achievement
            // and lore run.
            State = FactionQuestState.Completed;
            foreach (FactionQuestRequirement r in Requirements)
            {
                r.OnQuestEnd();
            }
            foreach (Configuration.QuestRewardNode reward in questConfig.Rewards)
            {
                // Null reward entries in the config are skipped.
                reward?.Apply();
            }
            Game.CurrentShelterGameService.AchievementsService.UnlockFactionAchievement(AchievementID);
            // A negative LoreLocationId means this faction has no lore to advance.
            if(Faction.Config.LoreLocationId >= 0)
                Game.CurrentShelterGameService.Lore.UnlockNextEntry(Faction.Config.LoreLocationId);
        }

        public void Dispose()
        {
            // Detaches the event handler so requirements no longer forward changes. It also runs
            // their end hooks without touching State or granting rewards.
            foreach (FactionQuestRequirement r in Requirements)
            {
                r.StateChanged -= Requirement_StateChanged;
                r.OnQuestEnd();
            }
        }

        public bool AreAllRequirementsComplete()
        {
            // Returns true for a quest with no requirements.
            for (int i = 0; i < requirements.Count; i++)
            {
                if (!requirements[i].IsCompleted)
                    return false;
            }
            return true;
        }

        public List<string> GetStartDialogueLocIds()
        {
            return GetDialogueLocIds("shelter_quest_dialogueBefore", questConfig.InitialDialogueCount);
        }

        public List<string> GetCompletionDialogueLocIds()
        {
            return GetDialogueLocIds("shelter_quest_dialogueAfter", questConfig.ExitDialogueCount);
        }

        private List<string> GetDialogueLocIds(string prefix, int count)
        {
            List<string> result = new List<string>(count);
            // The numbering is one-based and inclusive. A count of 2 for faction 1, quest 4 gives
            // "…_1_4_1" and "…_1_4_2", and a count of 0 gives an empty list.
            for (int i = 1; i <= count; i++)
            {
                result.Add($"{prefix}_{Faction.Id}_{Id}_{i}");
            }
            return result;
        }

        private void Requirement_StateChanged(FactionQuestRequirement requirement)
        {
            RequirementStateChanged?.Invoke(this, requirement);
        }

        public Save CreateSave()
        {
            return new Save(Id, State, requirements);
        }

        public void ApplySave(Save save)
        {
            // A save for a different quest is rejected entirely, leaving State and progress
            // untouched.
            if (Id != save.id)
            {
                Debug.LogError($"Mismatched quest id! Aborting load. This: {Id} Save: {save.id}");
                return;
            }

            // State must be restored before the requirements. Each requirement's ApplySave checks
            // Owner.State to decide whether to run OnActiveQuestLoad.
            State = save.state;
            for (int i = 0; i < requirements.Count; i++)
            {
                // When the save has fewer entries, loading stops at the first missing index and
                // later requirements keep their current progress. Extra save entries are ignored.
                if(save.requirements.Count <= i)
                {
                    Debug.LogWarning("Mismatched requirements count on quest and save. " + Name);
                    return;
                }
                requirements[i].ApplySave(save.requirements[i]);
            }
        }

        [Serializable]
        public class Save
        {
            public int id;
            public FactionQuestState state;
            public List<FactionQuestRequirement.Save> requirements;

            [JsonConstructor]
            private Save()
            {
            }

            public Save(int id, FactionQuestState state, IReadOnlyList<FactionQuestRequirement> requirements)
            {
                this.id = id;
                this.state = state;
                this.requirements = requirements.Select(x => x.CreateSave()).ToList();
            }
        }
    }
}
