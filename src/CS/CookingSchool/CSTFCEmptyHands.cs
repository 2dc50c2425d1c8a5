/*
 * Quest condition met while the player holds no movable.
 */
using CS.CookingSchool;
using CS.Quests;

namespace CS.CookingSchool
{
	public class CSTFCEmptyHands : CSQuestCondition
	{
		public override bool Check()
		{
			return Player.Me.ActiveMovable == null;
		}
	}
}
