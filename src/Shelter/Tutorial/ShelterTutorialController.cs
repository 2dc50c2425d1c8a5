/*
 * Scene-level singleton that drives the shelter tutorial's on-screen guidance and hands scene
 * objects to the tutorial service. On Start it collects the tutorial quest phases and day-five
 * trackers, including inactive ones, and registers them together with a recipe-unlock callback. It
 * exposes show and hide calls for a full-screen hint, an NPC hint and a popup, with optional timed
 * auto-hide. ShelterTutorialGlobalData, also defined here, is the JSON-persisted record of which
 * tutorials were shown or completed.
 */
using UnityEngine;
using LanleTix;
using CS.Quests;
using CS;
using Shelter.GUI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Serialization;
using Object = System.Object;

namespace Shelter.Tutorial
{
    public class ShelterTutorialController : TemporalSingleton<ShelterTutorialController>
    {
        /// <summary>
        /// Same path string as GUIShelterLoadTutorialPhase.TutorialSavePath.
        /// </summary>
        public const string TutorialSavePath = "/ST";
        
        /// <summary>
        /// Recipe IDs unlocked by UnlockRecipes, which Start hands to the tutorial service as its
        /// callback.
        /// </summary>
        [SerializeField] private int[] RecipesToUnlockOnTutorialEnd;
        [SerializeField] private GUIHintView fullScreenHintView;
        [SerializeField] private GUIShelterNPCHintView npcHintView;
        [SerializeField] private GUIShelterPopup shelterPopup;
        [SerializeField] private GameObject tutorialPhasesParentObject;
        [SerializeField] private QuestPhase dayFiveMainPhase;
        [SerializeField] private Transform dayFiveTrackersParent;

        private QuestPhase[] tutorialPhases;

        public bool PopupActive => shelterPopup.gameObject.activeSelf;
        public bool HintActive => fullScreenHintView.gameObject.activeSelf;
        public bool NPCHintActive => npcHintView.Active;
        
        private void Start()
        {
            // Passing true includes inactive children, so phases disabled in the scene are still
            // registered.
            tutorialPhases = tutorialPhasesParentObject.GetComponentsInChildren<QuestPhase>(true);
            Game.CurrentShelterGameService.Tutorial.SetData(tutorialPhases, UnlockRecipes);
            Game.CurrentShelterGameService.Tutorial.DayFiveController.SetData(dayFiveMainPhase,
                dayFiveTrackersParent.GetComponentsInChildren<BaseShelterTutorialTracker>(true).ToList());
        }
        
        /// <summary>
        /// Pending auto-hide for the full-screen hint. It is kept so that a new ShowHint or
        /// HideHint can cancel it before it hides a newer hint.
        /// </summary>
        private Coroutine hideCoroutine;
        public void ShowHint(string title, string hintMsgID, bool canHide, int hideAfterSeconds = 0)
        {
            fullScreenHintView.Show(title, hintMsgID, canHide);
            // An earlier timer is stopped even when the new call asks for no auto-hide, so the new
            // hint then stays up until HideHint is called.
            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
                hideCoroutine = null;
            }

            if (hideAfterSeconds > 0)
            {
                hideCoroutine = StartCoroutine(HideHintCoroutine(hideAfterSeconds));
            }
        }

        /// <summary>
        /// Also called by HideHintCoroutine when its timer expires; clearing the handle there lets
        /// the next ShowHint start fresh.
        /// </summary>
        public void HideHint()
        {
            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
                hideCoroutine = null;
            }
            fullScreenHintView.Hide();
        }

        private IEnumerator HideHintCoroutine(int seconds)
        {
            yield return new WaitForSeconds(seconds);
            HideHint();
        }

        /// <summary>
        /// Same cancel-and-restart handling as hideCoroutine, but for the NPC hint view.
        /// </summary>
        private Coroutine hideNPCHintCoroutine;

        /// <summary>
        /// Shows the NPC hint first, then resets its auto-hide timer. A hideAfterSeconds of 0 or
        /// less keeps the hint up until HideNPCHint is called.
        /// </summary>
        public void ShowNPCHint(GUIShelterNPCHintView.Positioning positioning, bool useCompactMode,
            bool blockInputAndShowSkip, int npcId, string msgID, Vector2 offset = default, int hideAfterSeconds = 0)
        {
            npcHintView.Show(positioning, useCompactMode, blockInputAndShowSkip, npcId, msgID, offset);

            if (hideNPCHintCoroutine != null)
            {
                StopCoroutine(hideNPCHintCoroutine);
                hideNPCHintCoroutine = null;
            }

            if (hideAfterSeconds > 0)
            {
                hideNPCHintCoroutine = StartCoroutine(HideNPCHintCoroutine(hideAfterSeconds));
            }
        }

        public void HideNPCHint()
        {
            if (hideNPCHintCoroutine != null)
            {
                StopCoroutine(hideNPCHintCoroutine);
                hideNPCHintCoroutine = null;
            }
            npcHintView.Hide();
        }

        private IEnumerator HideNPCHintCoroutine(int seconds)
        {
            yield return new WaitForSeconds(seconds);
            HideNPCHint();
        }

        public void ShowPopup(string popupTitleMsgID, string popupMsgID, Sprite popupImage = null)
        {
            shelterPopup.Show(popupTitleMsgID, popupMsgID, popupImage);
        }
        
        /// <summary>
        /// IDs with no recipe in the common configuration are skipped. The three false flags are
        /// passed unchanged to RecipesManager.UnlockRecipe.
        /// </summary>
        private void UnlockRecipes()
        {
            foreach (int ID in RecipesToUnlockOnTutorialEnd)
            {
                Recipe recipe = Game.Configurations.Common.Recipes.FindRecipe(ID);
                    
                if (recipe != null)
                {
                    RecipesManager.Me.UnlockRecipe(recipe, false, false, false);
                }
            }
        }
    }

    /// <summary>
    /// Serializable list of per-tutorial progress records. Json.NET stores it through the private
    /// field, while callers get a read-only view.
    /// </summary>
    [System.Serializable]
    public class ShelterTutorialGlobalData
    {
        [Newtonsoft.Json.JsonProperty]
        private List<ShelterTutorialData> tutorialDataCollection;
        [Newtonsoft.Json.JsonIgnore]
        public IReadOnlyList<ShelterTutorialData> TutorialDataCollection => tutorialDataCollection;

        public ShelterTutorialGlobalData()
        {
            tutorialDataCollection = new List<ShelterTutorialData>();
        }

        public bool HasDataForTutorial(string id)
        {
            return FindDataForTutorial(id) != null;
        }

        /// <summary>
        /// Adds at most one record per ID; repeated calls for the same ID do nothing.
        /// </summary>
        public void AddDataForTutorial(string id)
        {
            if (HasDataForTutorial(id))
            {
                return;
            }
            tutorialDataCollection.Add(new ShelterTutorialData(id));
        }

        public ShelterTutorialData FindDataForTutorial(string id)
        {
            // Returns null when no record has this ID.
            return tutorialDataCollection.Find(element => element.ID == id);
        }

        public bool IsTutorialCompleted(string id)
        {
            var tutorialData = FindDataForTutorial(id);
            return tutorialData != null && tutorialData.Completed;
        }
        
        public bool IsTutorialShowed(string id)
        {
            var tutorialData = FindDataForTutorial(id);
            return tutorialData != null && tutorialData.Showed;
        }

        /// <summary>
        /// Returns true only the first time, and only for a tutorial that already has a record and
        /// a configuration entry. The record is marked shown before the configuration is checked,
        /// so a missing configuration still uses up the first showing. An ID with no record always
        /// returns false.
        /// </summary>
        public bool CanShowTutorialDuringTutorial(string id, out ShelterTutorialConfigurationData configData)
        {
            Game.Configurations.Shelter.Tutorial.GetTutorialData(id, out configData);
            ShelterTutorialData tutorialData = FindDataForTutorial(id);
            if (tutorialData != null && !tutorialData.Showed)
            {
                tutorialData.SetAsShowed();
                return configData != null;
            }

            return false;
        }

        /// <summary>
        /// Builds the list of configured tutorials that are visible in the tutorials window. Base
        /// and additional tutorials are filtered separately: when the matching check flag is false
        /// each one is listed, otherwise its saved record must be marked shown. A configuration
        /// that is both base and additional can be added twice.
        /// </summary>
        public void GetTutorialsForTutorialWindow(out List<ShelterTutorialConfigurationData> configDataList, bool checkBaseShown, bool checkAdditionalShown)
        {
            var configDataCollection = Game.Configurations.Shelter.Tutorial.TutorialDataCollection;
            configDataList = new List<ShelterTutorialConfigurationData>();
            foreach (var shelterTutorialData in configDataCollection)
            {
                if (shelterTutorialData.ShowInTutorialsWindow)
                {
                    var tutorialData = tutorialDataCollection.Find(x => x.ID == shelterTutorialData.TutorialID);
                    if (shelterTutorialData.IsBaseTutorial)
                    {
                        if (!checkBaseShown || tutorialData.Showed)
                        {
                            configDataList.Add(shelterTutorialData);
                        }
                    }

                    if (shelterTutorialData.IsAdditionalTutorial)
                    {
                        if (!checkAdditionalShown || tutorialData.Showed)
                        {
                            configDataList.Add(shelterTutorialData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops every record, so all tutorials then read as neither shown nor completed.
        /// </summary>
        public void ClearAll()
        {
            tutorialDataCollection.Clear();
        }
    }
}
