/*
 * Quest condition that compares the player's fame with targetFame using a set of comparison flags.
 */
using LanleTix;
using WI;

namespace CS.Quests
{
	public class CSQCHasFame : CSQuestCondition
	{
		[EnumFlagAttribute]
		public CookingSchool.EqualityCondition condition = CookingSchool.EqualityCondition.GreaterThan;

		public int targetFame;

		public override void Apply()
		{
			base.Apply();
		}

		public override bool Check()
		{
			// This local shadows the field, so the field is read as this.condition.
			bool condition = false;

			// Each set flag ORs in its comparison. For example, Equal | GreaterThan with
			// targetFame 10 passes at fame 10 and 11 but not at 9.
			if ((this.condition & CookingSchool.EqualityCondition.Equal) > 0)
				condition |= PlayerStats.Me.fame == targetFame;
			if ((this.condition & CookingSchool.EqualityCondition.GreaterThan) > 0)
				condition |= PlayerStats.Me.fame > targetFame;
			if ((this.condition & CookingSchool.EqualityCondition.LessThan) > 0)
				condition |= PlayerStats.Me.fame < targetFame;

			if (condition)
				FinishQuests();

			return condition;
		}
	}
}
