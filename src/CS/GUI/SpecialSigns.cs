namespace CS.GUI
{
	/// <summary>
	/// Signs appended to values shown in the UI.
	/// </summary>
	public static class SpecialSigns
	{
		public const string CelsiusTemperature = "°C";
	}
}
