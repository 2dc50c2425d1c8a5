/*
 * Saved tutorial progress: a list of per-tutorial records looked up by id, flags for whether
 * tutorial triggers are active and whether the initial tutorial was shown, and the id of the last
 * unlocked tutorial. Queries treat a missing record as not completed. Turning triggers on clears
 * all records. Turning them off marks every configured tutorial that is included and not always
 * active as completed and shown.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Baking.Data
{
    [System.Serializable]
    public class BakingTutorialGlobalData
    {
        [JsonProperty] private List<BakingTutorialData> tutorialDataCollection;
        [JsonProperty] private bool tutorialActive;
        [JsonProperty] private bool initialTutorialShown;
        [JsonProperty] private string lastUnlockedTutorialID;

        [JsonIgnore] public IReadOnlyList<BakingTutorialData> TutorialDataCollection => tutorialDataCollection;
        [JsonIgnore] public bool TutorialActive => tutorialActive;
        [JsonIgnore] public bool InitialTutorialShown => initialTutorialShown;
        [JsonIgnore] public string LastUnlockedTutorialID => lastUnlockedTutorialID;

        public BakingTutorialGlobalData()
        {
            tutorialDataCollection = new List<BakingTutorialData>();
        }

        public void SetTutorialTriggersActive(bool active)
        {
            tutorialActive = active;
            // The flag is updated before either branch runs, so TutorialActive already reports the
            // new value during TryCompleteTutorials.
            if (TutorialActive)
            {
                tutorialDataCollection.Clear();
            }
            else
            {
                TryCompleteTutorials();
            }
        }

        public void SetInitialTutorialShown(bool shown)
        {
            initialTutorialShown = shown;
        }

        public void SetLastUnlockedTutorial(string tutorialID)
        {
            lastUnlockedTutorialID = tutorialID;
        }

        public bool HasDataForTutorial(string id)
        {
            return FindDataForTutorial(id) != null;
        }

        public void AddDataForTutorial(string id)
        {
            // Ids stay unique in the collection; adding an existing id is ignored.
            if (HasDataForTutorial(id))
            {
                return;
            }
            BakingTutorialData tutorialData = new BakingTutorialData(id);
            tutorialDataCollection.Add(tutorialData);
        }

        public BakingTutorialData FindDataForTutorial(string id)
        {
            // Returns the first record with a matching id, or null.
            return tutorialDataCollection.Find(element => element.ID == id);
        }

        public bool HasAnyCompletedTutorialForCategory(string categoryID)
        {
            // Returns false for an unknown category, and true as soon as any tutorial configured
            // in the category has a completed record.
            BakingTutorialCategoryConfigurationData categoryData = Game.Configurations.Baking.Tutorial.FindTutorialCategoryData(categoryID);
            if (categoryData == null)
            {
                return false;
            }
            foreach (var tutorialData in categoryData.BakingTutorialConfigurationDataCollection)
            {
                BakingTutorialData data = FindDataForTutorial(tutorialData.ID);
                if (data != null && data.Completed)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsTutorialCompleted(string id)
        {
            BakingTutorialData data = FindDataForTutorial(id);
            return data != null && data.Completed;
        }

        public void ClearAll()
        {
            tutorialDataCollection.Clear();
        }

        private void TryCompleteTutorials()
        {
            foreach (var tutorialData in Game.Configurations.Baking.Tutorial.TutorialDataCollectionRead)
            {
                // Always-active and excluded tutorials are left untouched.
                if (!tutorialData.IsActiveAlways && tutorialData.IsIncluded)
                {
                    // A missing record is created first, so every matching tutorial ends up with
                    // one.
                    if (!HasDataForTutorial(tutorialData.ID))
                    {
                        AddDataForTutorial(tutorialData.ID);
                    }
                    var bt = FindDataForTutorial(tutorialData.ID);
                    if (bt != null)
                    {
                        // SetCompleted also raises completion events, and may post a notification,
                        // for each tutorial completed here.
                        bt.SetCompleted();
                        bt.SetShownInTutorialsWindow();
                    }
                }
            }
        }
    }
}
