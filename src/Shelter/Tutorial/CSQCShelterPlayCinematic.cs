/*
 * On Apply, reports a standard quest for TargetStep to the quests panel, then plays the lore
 * cinematic with FinishQuests as its completion callback.
 */
using CS.Quests;

namespace Shelter.Tutorial
{
    public class CSQCShelterPlayCinematic : CSQuestCondition
    {
        public override void Apply()
        {
            base.Apply();
            createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[0], new string[0]));
            Game.CurrentShelterGameService.Lore.PlayCinematicCutscene(FinishQuests);
        }
    }
}
