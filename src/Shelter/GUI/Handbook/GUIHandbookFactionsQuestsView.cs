/*
 * Quests handbook view that adds nothing to the base view class.
 */
namespace Shelter.GUI.Handbook
{
	public class GUIHandbookFactionsQuestsView : GUIHandbookViewBase
	{
	}
}
