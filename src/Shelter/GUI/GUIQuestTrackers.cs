/*
 * Keeps the quest panel on the first active quest of the first active, unfinished faction,
 * rescanning every fifth frame. Tracking a quest builds one panel item per requirement and
 * subscribes to its requirement changes to update progress. Switching or stopping tears down the
 * items and the subscription. The panel is forced hidden while photo mode, the next-day flow, the
 * pause menu or the welcome popup is up, and forced back once they close.
 */
using System.Collections.Generic;
using CS.GUI;
using CS.Quests;
using UnityEngine;

namespace Shelter.GUI
{
    public class GUIQuestTrackers : MonoBehaviour
    {
        FactionQuest trackedQuest;

        readonly Dictionary<FactionQuestRequirement, QuestItem> requirementQuestItems = new Dictionary<FactionQuestRequirement, QuestItem>();

        ShelterFactionsService FactionsService => Game.CurrentShelterGameService.FactionsService;

        void Update()
        {
            bool pauseMenuCheck = LanleTix.Singleton<PhotoModeEffects>.Me.PhotoModeEnabled || Game.CurrentShelterGameService.ShelterDayFlowManager.DuringNextDayCoroutine
                                 || GUIKitchen.Me.pauseMenu.IsActive || LanleTix.TemporalSingleton<GUIShelter>.Me.WelcomePopup.IsActive;

            // With nothing tracked, blocked frames just return and no scan runs.
            if (pauseMenuCheck && trackedQuest == null)
                return;

            if(trackedQuest != null)
            {
                // While blocked the scan is skipped too, so tracking freezes until the block
                // lifts.
                if(QuestsPanel.Visible && pauseMenuCheck)
                {
                    QuestsPanel.Me.ForceHide();
                    return;
                }
                else if(!QuestsPanel.Visible && !pauseMenuCheck)
                {
                    QuestsPanel.Me.ForceShow();
                }
            }

            // Only frames whose count divides by 5 run the faction search.
            if (Time.frameCount % 5 != 0)
                return;

            // Factions and their SortedQuests are walked in order; the first Active quest wins,
            // and if there is none, tracking stops.
            for (int i = 0; i < FactionsService.Factions.Count; i++)
            {
                ShelterFaction faction = FactionsService.Factions[i];
                if (faction.IsActive && !faction.IsCompleted)
                {
                    for (int k = 0; k < faction.SortedQuests.Count; k++)
                    {
                        FactionQuest quest = faction.SortedQuests[k];
                        if (quest.State == FactionQuestState.Active)
                        {
                            TrackQuest(quest);
                            return;
                        }
                    }
                }
            }
            StopTrack();
        }

        void StopTrack()
        {
            if (trackedQuest != null)
            {
                QuestsPanel.Me.Hide();
                StartCoroutine(QuestsPanel.Me.HideRoutine(null));
            }

            CleanupTrackedQuest();
        }

        void CleanupTrackedQuest()
        {
            if (trackedQuest != null)
            {
                // Unsubscribing first stops the old quest from writing into the new quest's items.
                trackedQuest.RequirementStateChanged -= QuestRequirementsChanged;
            }

            foreach (KeyValuePair<FactionQuestRequirement, QuestItem> additionalQuestItem in requirementQuestItems)
            {
                Destroy(additionalQuestItem.Value.gameObject);
            }
            requirementQuestItems.Clear();
            trackedQuest = null;
        }

        void TrackQuest(FactionQuest quest)
        {
            // Re-picking the same quest on each scan does nothing, so items are built once per
            // quest.
            if (trackedQuest == quest)
                return;

            // The panel opens only when going from no quest to one; switching just rebuilds its
            // contents.
            if (trackedQuest == null)
            {
                QuestsPanel.Me.StartNewQuestStep(string.Empty);
                QuestsPanel.Me.Show();
                StartCoroutine(QuestsPanel.Me.ShowRoutine(null));
            }

            CleanupTrackedQuest();
            trackedQuest = quest;
            trackedQuest.RequirementStateChanged += QuestRequirementsChanged;
            QuestsPanel.Me.SetHeader(quest.Name);

            foreach (FactionQuestRequirement requirement in quest.Requirements)
            {
                QuestItem questItem;
                if (requirement.DisplayProgress)
                {
                    questItem = QuestsPanel.Me.ReportQuestWithCounter(null, false, requirement.LocalizedDescription, requirement.RequiredProgress);
                }
                else
                {
                    questItem = QuestsPanel.Me.ReportStandardQuest(null, new[] { requirement.LocalizedDescription });
                }

                // Progress made before tracking is applied now, since the event only reports later
                // changes.
                if(requirement.Progress > 0)
                {
                    questItem.SetQuestValue(requirement.Progress);
                }

                questItem.SetIgnoreCompleteString(true);
                
                if (questItem is ShelterQI shelterQuestItem)
                {
                    shelterQuestItem.AttachedRequirement = requirement;
                }

                // Each requirement must be a distinct object, since Add throws on a repeated key.
                requirementQuestItems.Add(requirement, questItem);
            }
        }

        void QuestRequirementsChanged(FactionQuest quest, FactionQuestRequirement requirement)
        {
            if (!requirementQuestItems.TryGetValue(requirement, out var questItem))
                return;

            questItem.SetQuestValue(requirement.Progress);
        }
    }
}
