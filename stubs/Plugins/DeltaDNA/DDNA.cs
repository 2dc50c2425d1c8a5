// Stand-in for the DeltaDNA analytics SDK: events are recorded in memory once the SDK is started; nothing is sent.
using System.Collections.Generic;

namespace DeltaDNA
{
	public class GameEvent
	{
		public string Name { get; }
		public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

		public GameEvent(string name)
		{
			Name = name;
		}

		public GameEvent AddParam(string key, object value)
		{
			Parameters[key] = value;
			return this;
		}
	}

	public class DDNA
	{
		private static DDNA instance;
		private readonly List<GameEvent> recorded = new List<GameEvent>();

		public static DDNA Instance => instance ?? (instance = new DDNA());

		public bool HasStarted { get; private set; }

		public void StartSDK()
		{
			HasStarted = true;
		}

		/// <summary>Events recorded before the SDK starts are dropped, as with no session.</summary>
		public void RecordEvent(GameEvent gameEvent)
		{
			if (HasStarted && gameEvent != null)
			{
				recorded.Add(gameEvent);
			}
		}
	}
}
