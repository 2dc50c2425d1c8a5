using System;
using System.IO;
using System.Runtime.CompilerServices;

// The game keeps its saves, settings, photos and PlayerPrefs under the user's home folder. Before
// the first test, the run points HOME at a folder of the temporary folder made fresh for it (with
// the Documents folder that the game's saves go under), so no test reads what another run left and
// nothing is written to the machine's own data folder.
internal static class TestDataFolder
{
	[ModuleInitializer]
	internal static void UseAFreshHome()
	{
		string home = Path.Combine(Path.GetTempPath(), "cooking-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(home, "Documents"));
		foreach (string variable in new[] { "XDG_DATA_HOME", "XDG_CONFIG_HOME", "XDG_DOCUMENTS_DIR" })
		{
			Environment.SetEnvironmentVariable(variable, null);
		}
		Environment.SetEnvironmentVariable("HOME", home);
	}
}
