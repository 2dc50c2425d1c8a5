/*
 * Builds one list of every daily quest from the configured daily-quest dictionary when the view
 * initializes, and clears it on deinitialize. The view is offered only in the Career state, and
 * only while the classic game service and the GameManager singleton both exist.
 */
using System.Collections.Generic;
using System.Linq;
using CS.DailyQuests;
using DebugOptions;
using Initialization;

namespace DebugOptions
{
    public class BaseGameDailyQuestDebug : IDependableDebugDrawer, IInitializable
    {
        public const int MAX_QUESTS_IN_ROW = 4;
        
        private DailyQuestsPackDictionary dailyQuestsDictionary;
        
        private List<DailyQuest> allQuests = new List<DailyQuest>();

        public string DebugName => "DailyQuests";

        public bool CanDraw => Game.CurrentClassicGameService != null && LanleTix.Singleton<GameManager>.Me != null && LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Career);

        public bool Initialized { get; private set; }

        public void DrawContent()
        { }

        public void Initialize(System.Action initialized)
        {
            dailyQuestsDictionary = Game.Configurations.Common.DailyQuests.DailyQuestsDictionary;
            foreach (KeyValuePair<int, List<DailyQuest>> kvp in dailyQuestsDictionary)
            {
                allQuests.AddRange(kvp.Value);
            }
            // A quest listed under several keys is kept once, so lists [A,B] and [B,C] give A, B
            // and C. This also stops a second Initialize without a Deinitialize in between from
            // doubling the entries.
            allQuests = allQuests.Distinct().ToList();
            Initialized = true;
            initialized?.Invoke();
        }

        public void Deinitialize()
        {
            dailyQuestsDictionary = null;
            allQuests.Clear();
            Initialized = false;
        }
    }
}
