/*
 * Daily quest service that prepares, starts and clears quests, rebuilds them from saved quest
 * records, and returns a save pack. It exposes the current quests read-only, reports whether any
 * exist, and grants quest rewards.
 */
using System.Collections.Generic;
using CS.DailyQuests;
using Initialization;

public interface IDailyQuestsService : IInitializable {
    bool HasQuests { get; }

    IReadOnlyList<BaseDailyQuest> CurrentQuestsRead { get; }

    void ClearLastQuests();

    void ClearCurrentQuests();

    void PrepareQuests(int questCount = 1);

    void ClearQuests(bool saveLast = true);
    
    void StartQuest(DailyQuest dailyQuestToStart, bool notify = true);

    void LoadQuests(List<DailyQuestsManager.DailyQuestsManagerSave.QuestSave> savedQuests);

    void GetQuestsRewards();

    ISavePack SaveYourself();
}
