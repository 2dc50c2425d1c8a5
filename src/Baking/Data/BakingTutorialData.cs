/*
 * Saved state of one tutorial: its id, whether it is completed, and whether it was shown in the
 * tutorials window. SetCompleted marks it done and then notifies others. It records the id as the
 * last unlocked tutorial, raises the static TutorialCompleted event, and informs the baking
 * service's events. During the Baking game state with tutorial triggers active, it also posts a
 * tutorials-list notification.
 */
using System;
using Baking.GUI.PhoneUI.Tutori;
using Newtonsoft.Json;

namespace Baking.Data
{
    [System.Serializable]
    public class BakingTutorialData
    {
        [JsonProperty] private string id;
        [JsonProperty] private bool completed;
        [JsonProperty] private bool shownInTutorialsWindow;

        public static event Action<BakingTutorialData> TutorialCompleted;

        [JsonIgnore] public string ID => id;
        [JsonIgnore] public bool Completed => completed;
        [JsonIgnore] public bool ShownInTutorialsWindow => shownInTutorialsWindow;

        /// <summary>
        /// Used by Newtonsoft.Json when deserializing; the private fields are then filled through
        /// their JsonProperty attributes.
        /// </summary>
        public BakingTutorialData() { }

        public BakingTutorialData(string id)
        {
            this.id = id;
        }

        public BakingTutorialData(string id, bool completed)
        {
            this.id = id;
            this.completed = completed;
        }

        public void SetCompleted()
        {
            completed = true;
            if (Game.Services.TryGetService<BakingService>(out var bakingService))
            {
                bakingService.Data.BakingTutorialData.SetLastUnlockedTutorial(id);
            }
            TutorialCompleted?.Invoke(this);
            Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyTutorialCompleted(ID);
            if (LanleTix.Singleton<GameManager>.Me.GameState == GameState.Baking && (Game.Services.GetService<BakingService>()?.Data?.BakingTutorialData?.TutorialActive ?? false))
            {
                Game.KitchenServices.MobileNotifications.Notify<TutorialsListView>();
            }
        }

        public void SetShownInTutorialsWindow()
        {
            shownInTutorialsWindow = true;
        }
    }
}
