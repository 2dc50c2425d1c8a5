// Stand-in for the Unity engine: Screen, Cursor and QualitySettings keep the values callers set, on a 1920x1080 desktop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FullScreenMode
	{
		ExclusiveFullScreen = 0,
		FullScreenWindow = 1,
		MaximizedWindow = 2,
		Windowed = 3
	}

	public enum ScreenOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	[Serializable]
	public struct RefreshRate : IEquatable<RefreshRate>
	{
		public uint numerator;
		public uint denominator;

		public double value { get { return denominator == 0 ? 0.0 : (double)numerator / denominator; } }

		public bool Equals(RefreshRate other)
		{
			return value == other.value;
		}

		public override string ToString()
		{
			return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	[Serializable]
	public struct Resolution : IEquatable<Resolution>
	{
		private int widthValue;
		private int heightValue;
		private int refreshRateValue;

		public int width { get { return widthValue; } set { widthValue = value; } }
		public int height { get { return heightValue; } set { heightValue = value; } }
		public int refreshRate { get { return refreshRateValue; } set { refreshRateValue = value; } }

		public RefreshRate refreshRateRatio
		{
			get { return new RefreshRate { numerator = (uint)refreshRateValue, denominator = 1 }; }
			set { refreshRateValue = (int)Math.Round(value.value); }
		}

		public bool Equals(Resolution other)
		{
			return widthValue == other.widthValue && heightValue == other.heightValue && refreshRateValue == other.refreshRateValue;
		}

		public override bool Equals(object obj)
		{
			return obj is Resolution r && Equals(r);
		}

		public override int GetHashCode()
		{
			return widthValue ^ (heightValue << 12) ^ (refreshRateValue << 24);
		}

		public override string ToString()
		{
			return widthValue + " x " + heightValue + " @ " + refreshRateValue + "Hz";
		}
	}

	public static class Screen
	{
		private static readonly Resolution desktop = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		private static int widthValue = 1920;
		private static int heightValue = 1080;
		private static FullScreenMode modeValue = FullScreenMode.FullScreenWindow;

		public static int width { get { return widthValue; } }
		public static int height { get { return heightValue; } }
		/// <summary>
		/// Always 96 in this stub. Unity gives the device's value, or 0 when it cannot determine
		/// it.
		/// </summary>
		public static float dpi { get { return 96f; } }

		/// <summary>The desktop's mode: in a window this is the monitor, not the window.</summary>
		public static Resolution currentResolution
		{
			get
			{
				if (modeValue == FullScreenMode.Windowed)
				{
					return desktop;
				}
				return new Resolution { width = widthValue, height = heightValue, refreshRate = desktop.refreshRate };
			}
		}

		public static Resolution[] resolutions
		{
			get
			{
				// A fixed list at 60 Hz in this stub. Unity lists the modes the monitor supports.
				int[,] sizes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1366, 768 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 } };
				List<Resolution> list = new List<Resolution>();
				for (int i = 0; i < sizes.GetLength(0); i++)
				{
					list.Add(new Resolution { width = sizes[i, 0], height = sizes[i, 1], refreshRate = desktop.refreshRate });
				}
				return list.ToArray();
			}
		}

		public static bool fullScreen
		{
			get { return modeValue != FullScreenMode.Windowed; }
			set { modeValue = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
		}

		public static FullScreenMode fullScreenMode
		{
			get { return modeValue; }
			set { modeValue = value; }
		}

		public static Rect safeArea { get { return new Rect(0f, 0f, widthValue, heightValue); } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = -2;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			// preferredRefreshRate is ignored in this stub.
			SetResolution(width, height, fullscreen);
		}

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
		{
			if (width > 0 && height > 0)
			{
				widthValue = width;
				heightValue = height;
			}
			modeValue = fullscreenMode;
		}

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
		{
			// preferredRefreshRate is ignored in this stub.
			SetResolution(width, height, fullscreenMode);
		}
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	public enum CursorMode
	{
		Auto = 0,
		ForceSoftware = 1
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; } = CursorLockMode.None;

		/// <summary>The last cursor image set, kept for callers that read it back.</summary>
		public static Texture2D texture { get; private set; }
		public static Vector2 hotspot { get; private set; }
		public static CursorMode mode { get; private set; }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			Cursor.texture = texture;
			Cursor.hotspot = hotspot;
			mode = cursorMode;
		}
	}

	public enum ShadowQuality
	{
		Disable = 0,
		HardOnly = 1,
		All = 2
	}

	public enum ShadowResolution
	{
		Low = 0,
		Medium = 1,
		High = 2,
		VeryHigh = 3
	}

	public static class QualitySettings
	{
		private static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		private static int level = 5;

		public static string[] names { get { return (string[])levelNames.Clone(); } }
		public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
		public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
		public static float shadowDistance { get; set; } = 150f;
		public static int shadowCascades { get; set; } = 4;
		public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.ForceEnable;
		public static int vSyncCount { get; set; } = 1;
		public static int maxQueuedFrames { get; set; } = 2;
		public static int antiAliasing { get; set; }
		public static float lodBias { get; set; } = 2f;
		public static int maximumLODLevel { get; set; }
		public static int pixelLightCount { get; set; } = 4;
		public static int globalTextureMipmapLimit { get; set; }
		public static int masterTextureLimit { get; set; }
		public static bool softParticles { get; set; } = true;
		public static bool realtimeReflectionProbes { get; set; } = true;
		public static bool billboardsFaceCameraPosition { get; set; } = true;

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			// Only the clamped index is kept here, and applyExpensiveChanges is ignored. In Unity,
			// a level change also loads that level's values into settings such as shadows and
			// vSyncCount, which this stub leaves as they were.
			level = Mathf.Clamp(index, 0, levelNames.Length - 1);
		}
	}
}

namespace UnityEngine
{
	/// <summary>One monitor: the 1920x1080 desktop that Screen reports.</summary>
	public class Display
	{
		public static Display[] displays = { new Display() };

		public static Display main { get { return displays[0]; } }

		public bool active { get; private set; } = true;
		public int systemWidth { get { return 1920; } }
		public int systemHeight { get { return 1080; } }
		public int renderingWidth { get { return Screen.width; } }
		public int renderingHeight { get { return Screen.height; } }

		public void Activate()
		{
			active = true;
		}

		/// <summary>
		/// width, height and refreshRate are ignored in this stub, and the display's sizes stay
		/// fixed.
		/// </summary>
		public void Activate(int width, int height, int refreshRate)
		{
			active = true;
		}
	}
}
