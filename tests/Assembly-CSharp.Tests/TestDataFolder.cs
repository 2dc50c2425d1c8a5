using System;
using System.IO;
using System.Runtime.CompilerServices;

// The game keeps its saves, settings, photos and PlayerPrefs under the user's home folder. Before
// the first test, the run points HOME at a folder of the temporary folder made fresh for it, holding
// what a user's home holds: the Documents folder that the game's saves go under, and the local
// application-data and settings folders (~/.local/share, where the second save folder and the
// persistent data go, and ~/.config), which .NET gives as empty while they do not exist. So no test
// reads what another run left and nothing is written outside it.
internal static class TestDataFolder
{
	// The fresh home; a test that needs a folder of its own makes it in here.
	internal static string Home { get; private set; }

	[ModuleInitializer]
	internal static void UseAFreshHome()
	{
		string home = Path.Combine(Path.GetTempPath(), "cooking-tests-" + Guid.NewGuid().ToString("N"));
		Home = home;
		MakeHome(home);
		foreach (string variable in new[] { "XDG_DATA_HOME", "XDG_CONFIG_HOME", "XDG_DOCUMENTS_DIR" })
		{
			Environment.SetEnvironmentVariable(variable, null);
		}
		Environment.SetEnvironmentVariable("HOME", home);
	}

	// A home folder with the folders that a user's home holds for the game.
	internal static void MakeHome(string home)
	{
		foreach (string folder in new[] { "Documents", Path.Combine(".local", "share"), ".config" })
		{
			Directory.CreateDirectory(Path.Combine(home, folder));
		}
	}
}
