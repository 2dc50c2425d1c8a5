using System;
using Initialization;

namespace Settings
{
	/// <summary>
	/// Holds the settings groups of the game; they are built once saves are initialized, because
	/// the radio settings read their files from the game data directory.
	/// </summary>
	public class GameSettings : IInitializable
	{
		public RadioSettings Radio { get; private set; }

		public bool Initialized { get; private set; }

		public void Initialize(Action initialized)
		{
			Radio = new RadioSettings();
			Initialized = true;
			initialized?.Invoke();
		}

		public void Deinitialize()
		{
			Initialized = false;
		}
	}
}
