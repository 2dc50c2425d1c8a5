/*
 * Daily quest that checks completion, grants its reward and describes itself.
 */
namespace CS.DailyQuests
{
	public interface IDailyQuest
	{
		bool CheckIfCompleted();
		void GetReward();
		string GetDescription();
	}
}
