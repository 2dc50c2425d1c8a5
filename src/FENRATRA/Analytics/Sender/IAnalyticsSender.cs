/*
 * Sends a data map under an event group name.
 */
namespace FENRATRA.Analytics.Sender
{
	using System.Collections.Generic;

	public interface IAnalyticsSender
	{
		void SendEventData(string eventGroupName, Dictionary<string, object> data);
	}
}
