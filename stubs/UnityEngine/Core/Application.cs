// Stand-in for the Unity engine: Application reports paths of this machine and a desktop player; Quit only raises the quit messages.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		WSAPlayerX86 = 18,
		WSAPlayerX64 = 19,
		WSAPlayerARM = 20,
		PS4 = 25,
		XboxOne = 27,
		tvOS = 31,
		Switch = 32,
		Stadia = 34,
		GameCoreXboxSeries = 36,
		GameCoreXboxOne = 37,
		PS5 = 38
	}

	public enum SystemLanguage
	{
		Afrikaans,
		Arabic,
		Basque,
		Belarusian,
		Bulgarian,
		Catalan,
		Chinese,
		Czech,
		Danish,
		Dutch,
		English,
		Estonian,
		Faroese,
		Finnish,
		French,
		German,
		Greek,
		Hebrew,
		Hugarian,
		Icelandic,
		Indonesian,
		Italian,
		Japanese,
		Korean,
		Latvian,
		Lithuanian,
		Norwegian,
		Polish,
		Portuguese,
		Romanian,
		Russian,
		SerboCroatian,
		Slovak,
		Slovenian,
		Spanish,
		Swedish,
		Thai,
		Turkish,
		Ukrainian,
		Vietnamese,
		ChineseSimplified,
		ChineseTraditional,
		Unknown,
		Hungarian = 18
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum ApplicationInstallMode
	{
		Unknown,
		Store,
		DeveloperBuild,
		Adhoc,
		Enterprise,
		Editor
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public static class Application
	{
		private static string persistentPath;
		private static string companyNameValue = "DefaultCompany";
		private static string productNameValue = "CookingGame";
		private static string versionValue = "1.0";

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public delegate void LowMemoryCallback();

		public static event LogCallback logMessageReceived;

		public static event LogCallback logMessageReceivedThreaded;

		public static event Action quitting;

		public static event Func<bool> wantsToQuit;

		public static event Action<bool> focusChanged;

		public static event LowMemoryCallback lowMemory;

		internal static void RaiseLog(string message, string stackTrace, LogType type)
		{
			LogCallback a = logMessageReceived;
			LogCallback b = logMessageReceivedThreaded;
			if (a == null && b == null)
			{
				return;
			}
			string trace = stackTrace ?? Environment.StackTrace;
			a?.Invoke(message, trace, type);
			b?.Invoke(message, trace, type);
		}

		// Stand-in only: lets the start program or tests name the player (paths follow).
		public static void SetIdentity(string company, string product, string version)
		{
			companyNameValue = company ?? companyNameValue;
			productNameValue = product ?? productNameValue;
			versionValue = version ?? versionValue;
		}

		// Stand-in only: where persistentDataPath points; null gives the default under local app data.
		public static void SetPersistentDataPath(string path)
		{
			persistentPath = path;
		}

		public static string companyName
		{
			get
			{
				return companyNameValue;
			}
		}

		public static string productName
		{
			get
			{
				return productNameValue;
			}
		}

		public static string version
		{
			get
			{
				return versionValue;
			}
		}

		public static string unityVersion
		{
			get
			{
				return "2021.3.0f1";
			}
		}

		public static string identifier
		{
			get
			{
				return "com." + companyNameValue + "." + productNameValue;
			}
		}

		public static string buildGUID
		{
			get
			{
				return "";
			}
		}

		public static ApplicationInstallMode installMode
		{
			get
			{
				return ApplicationInstallMode.Unknown;
			}
		}

		/// <summary>
		/// Defaults to the local application data folder plus company and product, and creates the
		/// folder on every read; Unity's Windows player uses the LocalLow folder instead.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string path = persistentPath;
				if (string.IsNullOrEmpty(path))
				{
					string baseDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
					if (string.IsNullOrEmpty(baseDir))
					{
						baseDir = Path.Combine(Path.GetTempPath(), "unity-standin");
					}
					path = Path.Combine(baseDir, companyNameValue, productNameValue);
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(Path.GetTempPath(), companyNameValue, productNameValue);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath
		{
			get
			{
				return AppContext.BaseDirectory.TrimEnd('/', '\\');
			}
		}

		public static string streamingAssetsPath
		{
			get
			{
				return Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			}
		}

		public static string consoleLogPath
		{
			get
			{
				return "";
			}
		}

		public static bool isPlaying
		{
			get
			{
				return true;
			}
		}

		public static bool isEditor
		{
			get
			{
				return false;
			}
		}

		public static bool isBatchMode
		{
			get
			{
				return true;
			}
		}

		public static bool isMobilePlatform
		{
			get
			{
				return false;
			}
		}

		public static bool isConsolePlatform
		{
			get
			{
				return false;
			}
		}

		public static bool isFocused { get; internal set; } = true;

		public static bool runInBackground { get; set; }

		public static int targetFrameRate { get; set; } = -1;

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows())
				{
					return RuntimePlatform.WindowsPlayer;
				}
				if (OperatingSystem.IsMacOS())
				{
					return RuntimePlatform.OSXPlayer;
				}
				return RuntimePlatform.LinuxPlayer;
			}
		}

		// Stand-in only: the language the player reports; English unless a caller sets it.
		public static SystemLanguage systemLanguageOverride = SystemLanguage.English;

		public static SystemLanguage systemLanguage
		{
			get
			{
				return systemLanguageOverride;
			}
		}

		/// <summary>
		/// Settable here and NotReachable by default; in Unity it is read-only and reports the
		/// device's actual connection.
		/// </summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;

		public static string absoluteURL
		{
			get
			{
				return "";
			}
		}

		/// <summary>
		/// Does nothing here; Unity opens the URL with the system's default handler.
		/// </summary>
		public static void OpenURL(string url)
		{
		}

		// Stand-in only: true after Quit was called; the start program ends its loop on it.
		public static bool quitRequested { get; internal set; }

		public static void Quit()
		{
			Quit(0);
		}

		/// <summary>
		/// exitCode is never used here, while a Unity player ends the process with it.
		/// </summary>
		public static void Quit(int exitCode)
		{
			if (quitRequested)
			{
				return;
			}
			Func<bool> ask = wantsToQuit;
			if (ask != null)
			{
				foreach (Func<bool> f in ask.GetInvocationList())
				{
					if (!f())
					{
						return;
					}
				}
			}
			quitRequested = true;
			EngineLoop.SendApplicationQuit();
			quitting?.Invoke();
		}

		/// <summary>
		/// Same as Quit here; Unity's Unload stops the player while the host process keeps running.
		/// </summary>
		public static void Unload()
		{
			Quit();
		}

		internal static void RaiseFocus(bool focus)
		{
			isFocused = focus;
			focusChanged?.Invoke(focus);
		}

		internal static void RaiseLowMemory()
		{
			lowMemory?.Invoke();
		}

		internal static void ResetQuit()
		{
			quitRequested = false;
		}

		/// <summary>
		/// Any name counts as loadable here; Unity checks the scene against the build.
		/// </summary>
		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return true;
		}

		public static bool CanStreamedLevelBeLoaded(int levelIndex)
		{
			return levelIndex >= 0;
		}

		public static bool HasUserAuthorization(UserAuthorization mode)
		{
			return false;
		}

		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
		{
			AsyncOperation op = new AsyncOperation();
			op.Schedule();
			return op;
		}
	}

	public enum UserAuthorization
	{
		WebCam = 1,
		Microphone = 2
	}
}
