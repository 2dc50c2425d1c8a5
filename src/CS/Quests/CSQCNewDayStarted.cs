/*
 * Quest condition that holds while the classic game's day time is Preparation.
 */
namespace CS.Quests
{
	public class CSQCNewDayStarted : CSQuestCondition
	{
		public override bool Check()
		{
			return Game.CurrentClassicGameService.StandardTime.currentDayTime == DayTimeType.Preparation;
		}
	}
}
