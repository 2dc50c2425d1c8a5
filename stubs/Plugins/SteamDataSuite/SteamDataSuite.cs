// Stand-in for the Steam Data Suite analytics plugin: starting it does nothing, and nothing is sent.
public static class SteamDataSuite
{
	public static void Initialize()
	{
	}
}
