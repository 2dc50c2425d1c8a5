/*
 * Quest condition that holds while the classic game's day time is EndDay; it reports no quest of
 * its own.
 */
namespace CS.Quests
{
	public class CSQCDayEnded : CSQuestCondition
	{
		public override void Apply()
		{
			base.Apply();
		}

		public override bool Check()
		{
			return Game.CurrentClassicGameService.StandardTime.currentDayTime == DayTimeType.EndDay;
		}
	}
}
