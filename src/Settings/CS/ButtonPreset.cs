namespace Settings.CS
{
	/// <summary>
	/// Preset indices of an ExtendableButton: Normal is the plain look, Focus the selected one.
	/// </summary>
	public static class ButtonPreset
	{
		public const int Normal = 0;
		public const int Focus = 1;
	}
}
