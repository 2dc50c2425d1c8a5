/*
 * Serializable group of daily quests tied to one fame level.
 */
namespace CS.DailyQuests
{
	using System.Collections.Generic;

	[System.Serializable]
	public struct DailyQuestsPack
	{
		public int FameLevel;
		public List<DailyQuest> DailyQuests;
	}
}
