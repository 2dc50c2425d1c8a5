namespace CS.GUI
{
	/// <summary>
	/// The leaderboards screen of the game modes window: shown with a back callback, and Cancel
	/// goes back through it (GUISingleInitWindow).
	/// </summary>
	public class GUILeaderboards : GUISingleInitWindow
	{
	}
}
