/*
 * Analytics event that converts itself into a string-keyed data map.
 */
namespace FENRATRA.Analytics
{
	using System.Collections.Generic;

	public interface IAnalyticsEvent
	{
		Dictionary<string, object> ConvertData();
	}
}
