/*
 * Quest condition that posts the close-notebook quest on Apply and finishes it once the screen GUI
 * exists and is inactive.
 */
using CS.GUI.ScreenUI;
using CS.Quests;

namespace CS.CookingSchool
{
	public class CSTFCCloseNotebook : CSQuestCondition
	{
		public override void Apply()
		{
			base.Apply();
			createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { "quest_close_notebook" }, new string[] { "" }));
		}

		public override bool Check()
		{
			// A missing ScreenGUI does not count as closed, so Check stays false.
			if (ScreenGUI.Me != null && !ScreenGUI.Me.IsActive)
			{
				FinishQuests();
				return true;
			}
			return false;
		}
	}
}
