using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using UnityEngine;

namespace Shelter.GUI
{
    /// <summary>
    /// This class acts as a Day Summary proxy container for the world map UI.
    /// This way, the same scaling and positioning is done as with all the other
    /// Day Summary screens.
    /// </summary>
    public class GUIDaySummaryWorldMap : GUIShelterDaySummaryScreen
    {
        [Header("Summary world map")]
        [SerializeField]
        private GUIQuestRewardWindow rewardWindow;
        [SerializeField]
        private GUIFader backdrop;

        private List<FactionQuest> changedQuests;
        
        public override ShelterDaySummaryViewType ViewType => ShelterDaySummaryViewType.WorldMapProxy;
        public override bool IsEndgameLastView => true;

        public GUIQuestRewardWindow RewardWindow => rewardWindow;

        public override void OnSummaryBegin()
        {
            base.OnSummaryBegin();
            
            // ProgressQuests runs once per summary here, so the quests that changed today are
            // captured before the window opens and replayed by ProcessQuests.
            changedQuests = Game.CurrentShelterGameService.FactionsService.ProgressQuests();
            // Backdrop and reward window start hidden so DisplayRewards can fade them in from zero
            // each day.
            backdrop.InstantFadeOut();
            RewardWindow.CloseInstant();
        }

        public override void OnSummaryEnd()
        {
            base.OnSummaryEnd();
            
            // Cleared so a later OpenWindow without a new OnSummaryBegin plays no stale quests.
            changedQuests = null;
        }

        public override void OpenWindow()
        {
            LanleTix.TemporalSingleton<GUIShelter>.Me.WorldMap.OpenDuringSummary();
            
            // Duplicate of the GUIGenericWindow.OpenWindow() but without invoking the OnOpen event (bc we need to delay some calls)
            if (!GUIGenericWindow.activeWindows.Contains(this))
            {
                GUIGenericWindow.activeWindows.Add(this);
            }
            OnWindowOpened();

            // With no changed quests the buttons stay enabled and the map just shows.
            if (changedQuests != null && changedQuests.Count > 0)
            {
                StartCoroutine(ProcessQuests());
            }
        }

        public override void CloseWindow()
        {
            LanleTix.TemporalSingleton<GUIShelter>.Me?.WorldMap.CloseWindow();
            
            // Duplicate of the GUIGenericWindow.CloseWindow() but without invoking the OnClose event (bc we need to delay some calls)
            GUIGenericWindow.activeWindows.Remove(this);
            OnWindowClosed();
        }

        public override void CloseInstant()
        {
            // This should not be used, but just in case
            LanleTix.TemporalSingleton<GUIShelter>.Me.WorldMap.CloseInstant();
        }

        private IEnumerator ProcessQuests()
        {
            // Both buttons stay locked until every dialogue and the reward window have finished,
            // so the player cannot leave the summary mid-sequence.
            DisableNextButton = true;
            DisableBackButton = true;
            
            // first: if there was a completed quest, show dialogue and show actual rewards
            FactionQuest completedQuest = changedQuests.Find(x => x.State == FactionQuestState.Completed);
            if (completedQuest != null)
            {
                yield return DisplayDialogue(completedQuest.NpcId, completedQuest.GetCompletionDialogueLocIds());

                // Once the endgame is unlocked, rewards and the faction focus are skipped and the
                // map closes itself at the end.
                if (!Game.CurrentShelterGameService.Lore.EndgameUnlocked)
                {
                    yield return DisplayRewards(completedQuest);
                }
            }
            
            // second: if new quest was activated, show dialogue and focus view to it
            FactionQuest activatedQuest = changedQuests.Find(x => x.State == FactionQuestState.Active);
            if (activatedQuest != null)
            {
                yield return DisplayDialogue(activatedQuest.NpcId, activatedQuest.GetStartDialogueLocIds());

                if (!Game.CurrentShelterGameService.Lore.EndgameUnlocked)
                {
                    LanleTix.TemporalSingleton<GUIShelter>.Me.WorldMap.ShowFactionDetails(activatedQuest.Faction);
                }
            }
            
            DisableBackButton = false;
            DisableNextButton = false;
            changedQuests = null;

            if (Game.CurrentShelterGameService.Lore.EndgameUnlocked)
            {
                CloseWindow();
            }
        }

        private IEnumerator DisplayRewards(FactionQuest completedQuest)
        {
            backdrop.FadeIn();
            // Waits for a full fade so the reward window never appears over a half-drawn backdrop.
            while (backdrop.Alpha < 1f)
            {
                yield return null;
            }
            
            RewardWindow.Show(completedQuest);
            // Ends as soon as the window starts closing, so the fade-out overlaps its close.
            while (!RewardWindow.IsClosing && RewardWindow.IsActive)
            {
                yield return null;
            }
            
            backdrop.FadeOut();
            while (backdrop.Alpha > 0f)
            {
                yield return null;
            }
        }

        private IEnumerator DisplayDialogue(int npcId, IReadOnlyList<string> locIds)
        {
            // Waits out any hint already on screen before queuing these lines, polling every half
            // second in real time so a paused time scale does not stall it.
            while (LanleTix.TemporalSingleton<GUIShelter>.Me.NpcHintView.Active)
            {
                yield return new WaitForSecondsRealtime(0.5f);
            }
            
            // Each line is shown only after the previous one is dismissed; an empty list shows
            // nothing.
            for (int i = 0; i < locIds.Count; i++)
            {
                LanleTix.TemporalSingleton<GUIShelter>.Me.NpcHintView.Show(
                    GUIShelterNPCHintView.Positioning.Top,
                    false,
                    true,
                    npcId,
                    locIds[i],
                    new Vector2()
                );
                
                while (LanleTix.TemporalSingleton<GUIShelter>.Me.NpcHintView.Active)
                {
                    yield return null;
                }
            }
        }
    }
}
