/*
 * Raises an action carrying an object array for GUI tracking.
 */
namespace FENRATRA.Analytics.Interfaces
{
	using System;

	public interface IGUITrackerObservable
	{
		event Action<object[]> ObservableAction;
	}
}
