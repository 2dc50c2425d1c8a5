/*
 * Represents one trend slot. It holds optional trend data, judges whether the trend is active
 * against the time manager's day clock, and evaluates the slot's wave curve to get the trend's
 * current strength. SetTrendData replaces the data, including with null, and raises Changed.
 */
using System;
using Configuration;
using UnityEngine;
using Newtonsoft.Json;

namespace Sushi
{
	public class CustomersTrendLogic : ICustomersTrendLogic
	{
		private readonly SushiCustomersPreferencesConfig config;
		private readonly SushiTimeManager sushiTimeManager;

		private CustomersTrendData data;

		public event Action Changed;
		
		public CustomersTrendLogic(
			SushiCustomersPreferencesConfig config,
			SushiTimeManager sushiTimeManager)
		{
			this.config = config;
			this.sushiTimeManager = sushiTimeManager;
		}
		
		public bool IsTrendSet => data != null;
		
		/// <summary>
		/// IsTrendExpired, TrendCurve and TrendProductId read data directly, so they need a trend
		/// to be set. IsTrendActive checks IsTrendSet first.
		/// </summary>
		public bool IsTrendExpired => sushiTimeManager.DayRealtimeSeconds >= data.TrendEndDayRealtimeSeconds;
		
		public bool IsTrendActive => IsTrendSet && !IsTrendExpired;
		
		public float TrendNormalizedTime => GetTrendNormalizedTime();
		
		public AnimationCurve TrendCurve => config.IngredientTrendWaveCurves[data.WaveConfigIndex];
		
		public int TrendProductId => data.ProductId;
		
		public CustomersTrendData Data => data;

		public void SetTrendData(CustomersTrendData data)
		{
			this.data = data;
			Changed?.Invoke();
		}

		public float GetTrendValue()
		{
			return GetTrendValue(GetTrendNormalizedTime());
		}
		
		public float GetTrendValue(float normalizedTime)
		{
			int index = data.WaveConfigIndex;
			return config.IngredientTrendWaveCurves[index].Evaluate(normalizedTime);
		}
		
		private float GetTrendNormalizedTime()
		{
			// InverseLerp clamps to 0..1. For example, begin 100, end 160 and clock 130 give 0.5;
			// a clock before begin gives 0 and one after end gives 1.
			return Mathf.InverseLerp(data.TrendBeginDayRealtimeSeconds, data.TrendEndDayRealtimeSeconds,
				sushiTimeManager.DayRealtimeSeconds); 
		}
	}
}
