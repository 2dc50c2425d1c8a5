// Stand-in for the Steam layer of the gaming platform (EvteVex.Steam): the Steam client is not running, so a screenshot is not added to the user's library.
using UnityEngine;

namespace EvteVex.Steam
{
	public static class SteamGamingPlatform
	{
		public static void SaveScreenshotInUserLibrary(string path, Texture2D texture)
		{
		}
	}
}
