// Stand-in for the Unity engine: Time is advanced by EngineLoop in fixed frame steps; nothing waits for real time.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static float timeValue;
		internal static float unscaledTimeValue;
		internal static float deltaTimeValue;
		internal static float unscaledDeltaTimeValue;
		internal static float fixedTimeValue;
		internal static float fixedUnscaledTimeValue;
		internal static float realtimeValue;
		internal static float levelLoadTime;
		internal static int frameCountValue;
		internal static bool inFixedStep;
		private static float scale = 1f;
		private static float fixedDelta = 0.02f;
		private static float maxDelta = 1f / 3f;

		internal static void ResetAll()
		{
			timeValue = 0f;
			unscaledTimeValue = 0f;
			deltaTimeValue = 0f;
			unscaledDeltaTimeValue = 0f;
			fixedTimeValue = 0f;
			fixedUnscaledTimeValue = 0f;
			realtimeValue = 0f;
			levelLoadTime = 0f;
			frameCountValue = 0;
			inFixedStep = false;
			scale = 1f;
			fixedDelta = 0.02f;
			maxDelta = 1f / 3f;
			captureFramerate = 0;
		}

		public static float time
		{
			get
			{
				return inFixedStep ? fixedTimeValue : timeValue;
			}
		}

		public static double timeAsDouble
		{
			get
			{
				// This is a float widened to double, so it carries no more precision than time,
				// unlike Unity, which keeps a double clock.
				return time;
			}
		}

		public static float deltaTime
		{
			get
			{
				return inFixedStep ? fixedDelta : deltaTimeValue;
			}
		}

		public static float unscaledTime
		{
			get
			{
				return inFixedStep ? fixedUnscaledTimeValue : unscaledTimeValue;
			}
		}

		public static double unscaledTimeAsDouble
		{
			get
			{
				return unscaledTime;
			}
		}

		public static float unscaledDeltaTime
		{
			get
			{
				return inFixedStep ? fixedUnscaledDeltaTime : unscaledDeltaTimeValue;
			}
		}

		public static float smoothDeltaTime
		{
			get
			{
				// This returns the plain frame delta without any smoothing, unlike Unity, which
				// averages recent frames.
				return deltaTimeValue;
			}
		}

		public static float timeScale
		{
			get
			{
				return scale;
			}
			set
			{
				if (value < 0f)
				{
					Debug.LogError("Time.timeScale can't be negative");
					return;
				}
				scale = value;
			}
		}

		public static float fixedDeltaTime
		{
			get
			{
				return fixedDelta;
			}
			set
			{
				fixedDelta = Math.Max(0.0001f, value);
			}
		}

		public static float fixedUnscaledDeltaTime
		{
			get
			{
				return scale > 0f ? fixedDelta / scale : fixedDelta;
			}
		}

		public static float fixedTime
		{
			get
			{
				return fixedTimeValue;
			}
		}

		public static float fixedUnscaledTime
		{
			get
			{
				return fixedUnscaledTimeValue;
			}
		}

		public static double fixedTimeAsDouble
		{
			get
			{
				return fixedTimeValue;
			}
		}

		public static float maximumDeltaTime
		{
			get
			{
				return maxDelta;
			}
			set
			{
				maxDelta = value;
			}
		}

		public static float maximumParticleDeltaTime { get; set; } = 0.03f;

		public static int frameCount
		{
			get
			{
				return frameCountValue;
			}
		}

		public static int renderedFrameCount
		{
			get
			{
				return frameCountValue;
			}
		}

		public static float realtimeSinceStartup
		{
			get
			{
				// This is advanced by the engine loop rather than read from a wall clock, unlike
				// Unity, which reports real elapsed time.
				return realtimeValue;
			}
		}

		public static double realtimeSinceStartupAsDouble
		{
			get
			{
				return realtimeValue;
			}
		}

		public static float timeSinceLevelLoad
		{
			get
			{
				return timeValue - levelLoadTime;
			}
		}

		public static double timeSinceLevelLoadAsDouble
		{
			get
			{
				return timeSinceLevelLoad;
			}
		}

		public static bool inFixedTimeStep
		{
			get
			{
				return inFixedStep;
			}
		}

		public static int captureFramerate { get; set; }

		public static float captureDeltaTime
		{
			get
			{
				return captureFramerate > 0 ? 1f / captureFramerate : 0f;
			}
			set
			{
				captureFramerate = value > 0f ? (int)Math.Round(1f / value) : 0;
			}
		}
	}
}
