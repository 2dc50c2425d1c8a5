/*
 * Quest condition that posts the open-notebook quest on Apply and finishes it once the screen GUI
 * exists and is active.
 */
using CS.GUI.ScreenUI;
using CS.Quests;

namespace CS.CookingSchool
{
	public class CSTFCOpenNotebook : CSQuestCondition
	{
		public override void Apply()
		{
			base.Apply();
			createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { "quest_open_notebook" }, new string[] { "" }));
		}

		public override bool Check()
		{
			if (ScreenGUI.Me != null && ScreenGUI.Me.IsActive)
			{
				FinishQuests();
				return true;
			}
			return false;
		}
	}
}
