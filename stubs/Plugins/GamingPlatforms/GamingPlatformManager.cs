// Stand-in for the gaming-platform layer (BC.GamingPlatforms): no store or client, ready at once; DLCs are not owned.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Assembly-CSharp.Tests")]

namespace BC.GamingPlatforms
{
	public enum GPPlatformType
	{
		Standalone,
		Steam
	}

	public class GamingPlatform
	{
		public GPPlatformType PlatformType { get; internal set; } = GPPlatformType.Standalone;
	}

	/// <summary>
	/// Entry point of the platform layer. With no platform client it is ready as soon as it is touched;
	/// stats and achievements live in memory, leaderboards hold the local user's own scores.
	/// </summary>
	public static class GamingPlatformManager
	{
		public static bool IsInitialized { get; private set; }
		public static GamingPlatform GamingPlatform { get; private set; }
		public static GPStatsAchievements StatsAchievements { get; private set; }
		public static GPLeaderboards Leaderboards { get; private set; }
		public static GPInAppPurchases InAppPurchases { get; private set; }
		public static GPUserInformation UserInformation { get; private set; }
		public static GPWebBrowser WebBrowser { get; private set; }
		public static GamingPlatformSettings Settings { get; private set; }

		static GamingPlatformManager()
		{
			Reset();
		}

		/// <summary>Starts again from a fresh platform: no stats, no scores, nothing owned.</summary>
		internal static void Reset()
		{
			GamingPlatform = new GamingPlatform();
			Settings = new GamingPlatformSettings();
			StatsAchievements = new GPStatsAchievements();
			Leaderboards?.Detach();
			Leaderboards = new GPLeaderboards();
			InAppPurchases = new GPInAppPurchases();
			UserInformation = new GPUserInformation();
			WebBrowser = new GPWebBrowser();
			IsInitialized = true;
		}
	}

	public class GamingPlatformSettings
	{
		public enum GPSettingsType
		{
			Achievements,
			Stats,
			Leaderboards,
			Dlcs
		}

		/// <summary>Maps a key the game uses to the key the store knows.</summary>
		public class GameToStoreTranslation
		{
			public string gameKey;
			public string storeKey;

			public GameToStoreTranslation(string gameKey, string storeKey)
			{
				this.gameKey = gameKey;
				this.storeKey = storeKey;
			}
		}

		private readonly Dictionary<GPSettingsType, List<GameToStoreTranslation>> entries = new Dictionary<GPSettingsType, List<GameToStoreTranslation>>();

		public IEnumerable<GameToStoreTranslation> GetEntries(GPSettingsType type)
		{
			return entries.TryGetValue(type, out var list) ? list.ToArray() : Array.Empty<GameToStoreTranslation>();
		}

		public void AddEntry(GPSettingsType type, string gameKey, string storeKey = null)
		{
			if (!entries.TryGetValue(type, out var list))
			{
				entries[type] = list = new List<GameToStoreTranslation>();
			}
			list.Add(new GameToStoreTranslation(gameKey, storeKey ?? gameKey));
		}
	}

	public class GPStatsAchievements
	{
		private readonly Dictionary<string, int> stats = new Dictionary<string, int>();
		private readonly HashSet<string> unlocked = new HashSet<string>();

		public event Action<string> AchievementUnlocked;

		public void UnlockAchievement(string achievementKey)
		{
			if (!string.IsNullOrEmpty(achievementKey) && unlocked.Add(achievementKey))
			{
				AchievementUnlocked?.Invoke(achievementKey);
			}
		}

		/// <summary>Answers whether the state is known (always here) and, through unlocked, the state.</summary>
		public bool IsAchievementUnlocked(string achievementKey, out bool isUnlocked)
		{
			isUnlocked = achievementKey != null && unlocked.Contains(achievementKey);
			return true;
		}

		public void IncrementStatForAchievements(string statKey, int amount)
		{
			stats.TryGetValue(statKey, out var value);
			stats[statKey] = value + amount;
		}

		public void SetStat(string statKey, int value)
		{
			stats[statKey] = value;
		}

		public bool GetStat(string statKey, out int value)
		{
			return stats.TryGetValue(statKey, out value);
		}
	}

	public static class GamingPlatformUtils
	{
		/// <summary>
		/// Sets or clears bit index of a bit-field stat (bit index % 32 of word index / 32; word 0 is
		/// stored under statKey, word n under statKey + "_" + n). When every bit of the mask in
		/// achievement.Value is set, the achievement achievement.Key unlocks.
		/// </summary>
		public static void UpdateBitStat(GPStatsAchievements statsAchievements, string statKey, bool value, int index, KeyValuePair<string, int[]> achievement)
		{
			if (statsAchievements == null || index < 0)
			{
				return;
			}
			var word = index / 32;
			var name = WordStatName(statKey, word);
			statsAchievements.GetStat(name, out var bits);
			var bit = 1 << (index % 32);
			statsAchievements.SetStat(name, value ? bits | bit : bits & ~bit);

			var mask = achievement.Value;
			if (achievement.Key == null || mask == null || mask.Length == 0)
			{
				return;
			}
			for (var i = 0; i < mask.Length; i++)
			{
				statsAchievements.GetStat(WordStatName(statKey, i), out var stored);
				if ((stored & mask[i]) != mask[i])
				{
					return;
				}
			}
			statsAchievements.UnlockAchievement(achievement.Key);
		}

		private static string WordStatName(string statKey, int word)
		{
			return word == 0 ? statKey : statKey + "_" + word;
		}
	}

	public class GPInAppPurchases
	{
		private readonly HashSet<string> owned = new HashSet<string>();

		/// <summary>Asked before the built-in store overlay is used for a purchase.</summary>
		public Func<bool> DlcPurchaseBultinOverlayUsagePredicate { get; set; }

		public event Action<string, bool> DlcPurchaseFinished;

		/// <summary>Answers whether ownership is known (always here) and, through isPurchased, ownership.</summary>
		public bool IsDlcPurchased(string dlcId, out bool isPurchased)
		{
			isPurchased = dlcId != null && owned.Contains(dlcId);
			return true;
		}

		/// <summary>There is no store: the purchase never goes through.</summary>
		public bool PurchaseDlc(string dlcId)
		{
			Debug.Log("[GamingPlatform] No store available, DLC not purchased: " + dlcId);
			DlcPurchaseFinished?.Invoke(dlcId, false);
			return false;
		}

		/// <summary>For tests only: marks a DLC as owned or not.</summary>
		internal void SetDlcOwnedForTests(string dlcId, bool isOwned)
		{
			if (isOwned)
			{
				owned.Add(dlcId);
			}
			else
			{
				owned.Remove(dlcId);
			}
		}
	}

	public class GPUserInformation
	{
		private readonly string userName = string.IsNullOrEmpty(Environment.UserName) ? "Player" : Environment.UserName;

		public string GetUserName()
		{
			return userName;
		}

		public string GetUserId()
		{
			return "local:" + userName;
		}

		/// <summary>No platform profile, so no avatar.</summary>
		public Texture2D GetAvatar()
		{
			return null;
		}
	}

	public class GPWebBrowser
	{
		public string LastOpenedUrl { get; private set; }

		/// <summary>Remembers the page; no browser is started.</summary>
		public void OpenWebPage(string url)
		{
			LastOpenedUrl = url;
			Debug.Log("[GamingPlatform] Open web page: " + url);
		}
	}
}
