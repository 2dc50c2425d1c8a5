/*
 * DailyQuestsDictionary is filled at initialization from the same-named member of
 * DailyQuestsConfigurationNode.
 */
using CS.DailyQuests;
using Configuration;

namespace Configuration
{
	[PropertyInitializeDefaultType(typeof(DailyQuestsConfigurationNode))]
	public class DailyQuestsConfiguration
	{
		[PropertyInitialize]
		public DailyQuestsPackDictionary DailyQuestsDictionary { get; private set; }
	}
}
