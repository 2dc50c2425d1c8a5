/*
 * Quest condition met when the checkout tablet GUI's LockedOn state equals inOut; at that point it
 * finishes its quests.
 */
using CS.GUI.ScreenUI;
using CS.Quests;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCInTablet : CSQuestCondition
	{
		[SerializeField]
		private bool inOut;

		public override void Apply()
		{
			base.Apply();
			// Only the locked-on case posts the checkout quest; with inOut false no quest is
			// reported.
			if (inOut)
				createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { "quest_checkout" }));
		}

		public override bool Check()
		{
			if (CheckoutStand.Me.Tablet.GUI.LockedOn == inOut)
			{
				FinishQuests();
				return true;
			}
			return false;
		}
	}
}
