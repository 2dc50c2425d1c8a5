/*
 * Holds one trend: its product id, the index of its wave curve, and its start and end times on the
 * time manager's day realtime clock. JsonProperty lets Newtonsoft.Json fill the private setters.
 */
using System;
using Newtonsoft.Json;

namespace Sushi
{
	[Serializable]
	public class CustomersTrendData
	{
		[JsonProperty]
		public int ProductId { get; private set; }
		[JsonProperty]
		public int WaveConfigIndex { get; private set; }
		[JsonProperty]
		public float TrendBeginDayRealtimeSeconds { get; private set; }
		[JsonProperty]
		public float TrendEndDayRealtimeSeconds { get; private set; }

		public CustomersTrendData(int productId, int waveConfigIndex, float trendBeginDayRealtimeSeconds, float trendEndDayRealtimeSeconds)
		{
			ProductId = productId;
			WaveConfigIndex = waveConfigIndex;
			TrendBeginDayRealtimeSeconds = trendBeginDayRealtimeSeconds;
			TrendEndDayRealtimeSeconds = trendEndDayRealtimeSeconds;
		}
	}
}
