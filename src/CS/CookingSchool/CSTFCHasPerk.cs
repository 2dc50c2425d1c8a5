/*
 * Quest condition whose Check returns false on every call, whatever perkID and level hold.
 */
using CS.Quests;

namespace CS.CookingSchool
{
	public class CSTFCHasPerk : CSQuestCondition
	{
		public int perkID;
		public int level;

		private BasicPerk perk;

		public override void Apply()
		{
			base.Apply();
		}

		public override bool Check()
		{
			return false;
		}
	}
}
