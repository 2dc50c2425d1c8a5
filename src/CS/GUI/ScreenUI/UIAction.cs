using Rewired;

namespace CS.GUI.ScreenUI
{
	/// <summary>
	/// What each side of the UI tabs axis does on a recipe button: the negative side asks for the
	/// downgraded dish info, the positive side for the upgraded one.
	/// </summary>
	public enum UIAction
	{
		DowngradeDishInfo = (int)AxisRange.Negative,
		UpgradeDishInfo = (int)AxisRange.Positive
	}
}
