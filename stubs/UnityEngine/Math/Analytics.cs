// Stand-in for the Unity engine: UnityEngine.Analytics keeps the custom events in memory (nothing is sent) and answers Ok.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok = 0,
		NotInitialized = 1,
		AnalyticsDisabled = 2,
		TooManyItems = 3,
		SizeLimitReached = 4,
		TooManyRequests = 5,
		InvalidData = 6,
		UnsupportedPlatform = 7
	}

	public static class Analytics
	{
		public static bool enabled { get; set; } = true;
		public static bool limitUserTracking { get; set; }
		public static bool deviceStatsEnabled { get; set; }
		public static bool initializeOnStartup { get; set; } = true;

		// Stand-in only: the custom events sent so far, in order, with their data.
		public static List<KeyValuePair<string, IDictionary<string, object>>> SentEvents { get; } = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return CustomEvent(customEventName, (IDictionary<string, object>)null);
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (string.IsNullOrEmpty(customEventName))
			{
				return AnalyticsResult.InvalidData;
			}
			SentEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult CustomEvent(string customEventName, Vector3 position)
		{
			// The position is dropped here and the event is kept with null data, whereas Unity
			// sends the position with it.
			return CustomEvent(customEventName, (IDictionary<string, object>)null);
		}

		public static AnalyticsResult FlushEvents()
		{
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserId(string userId)
		{
			// The id is ignored here, unlike Unity, which attaches it to later events.
			return AnalyticsResult.Ok;
		}
	}
}
