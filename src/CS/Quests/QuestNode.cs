/*
 * One node of a quest graph: it gathers setup, finale and reminder components from its children,
 * reports its goal to the quests panel and decides between its success and fail branches. Begin
 * registers the description, initializes once and applies the setup elements. CheckNodeConditions
 * is called from outside and raises OnSuccess or OnFail; moving on to QuestOnSuccess or
 * QuestOnFail is left to whoever listens. SetupAtFinish applies the finale elements, and reminders
 * tick on unscaled time while the game is not paused.
 */
using System.Collections.Generic;
using CS.CookingSchool;
using UnityEngine;

namespace CS.Quests
{
    public class QuestNode : MonoBehaviour
    {
        public enum SpecialQuestNode { None, ScoreDish }

        public SpecialQuestNode NodeType;

        public int ID;

        [SerializeField] string descriptionID;

        [Header("On success")] [SerializeField]
        QuestNode questOnSuccess;

        [SerializeField] List<CSQuestCondition> successConditions;

        public QuestNode QuestOnSuccess => questOnSuccess;

        [Header("On fail")] [SerializeField] QuestNode questOnFail;

        [SerializeField] List<CSQuestCondition> failConditions;

        public QuestNode QuestOnFail => questOnFail;

        [Header("UI data")] [SerializeField] string[] textIDs;

        [SerializeField] string targetID;

        [SerializeField] CSTSSetIntercomParams intercomController;

        private QuestItem UIMarker;

        private List<ICookSchoolTaskSetupElement> setup = new List<ICookSchoolTaskSetupElement>();
        private CookSchoolTaskReminder[] reminders;

        private List<ICookSchoolTaskSetupElement> finale = new List<ICookSchoolTaskSetupElement>();

        private bool initialized;

        public System.Action<QuestNode> OnFail;
        public System.Action<QuestNode> OnSuccess;

        public void Init()
        {
            // Init runs only once; later calls keep the lists already gathered.
            if (initialized)
                return;

            // Inactive children are included. An element counts as finale only if it implements
            // the setup-or-finale interface with AtFinale set, and every other element goes to
            // setup.
            foreach (var elem in GetComponentsInChildren<ICookSchoolTaskSetupElement>(true))
            {
                var setupOrFinaleElement = elem as ICookSchoolTaskSetupOrFinaleElement;

                if (setupOrFinaleElement == null || !setupOrFinaleElement.AtFinale)
                {
                    setup.Add(elem);
                }
                else if(setupOrFinaleElement.AtFinale)
                {
                    finale.Add(elem);
                }
            }

            reminders = GetComponentsInChildren<CookSchoolTaskReminder>(true);

            initialized = true;
        }

        void SetupAtStart()
        {
            if (textIDs.Length > 0)
            {
                switch (NodeType)
                {
                    case SpecialQuestNode.None:
                        UIMarker = QuestsPanel.Me.ReportStandardQuest(null, textIDs, new string[] { targetID });
                        break;

                    case SpecialQuestNode.ScoreDish:

                        // targetID must parse as a float here. The Contacts perk lowers it by one
                        // before it is halved, so targetID 7 with the perk shows 3.0.
                        var i = float.Parse(targetID);

                        int contactsLevel = 0;

                        if (SkillSystem.TryGetPerkStatic(out Contacts perk) && perk.IsUnlock)
                        {
                            contactsLevel = 1;
                        }

                        var starTarget = (i - contactsLevel) * 0.5f;


                        UIMarker = QuestsPanel.Me.ReportStandardQuest(null, textIDs, new string[] { starTarget.ToString("F1") });

                        if (intercomController != null)
                        {
                            intercomController.SetTextParams(new string[] { starTarget.ToString("F1") });
                        }

                        break;
                }
            }

            foreach (var elem in setup)
            {
                elem.Apply();
            }
        }


        public void SetupAtFinish()
        {
            foreach (var elem in finale)
            {
                elem.Apply();
            }
        }

        public void Begin()
        {
            if (descriptionID.Length > 0)
            {
                QuestsPanel.Me.StartNewQuestStep(descriptionID, null);
            }

            Init();

            SetupAtStart();
        }

        public void CheckNodeConditions()
        {

            // Success is tested first and wins when both would hold.
            if (CheckConditions(successConditions, true))
            {
                if (UIMarker != null)
                {
                    // The panel marker is finished only on success.
                    UIMarker.FinishQuest();
                }

                OnSuccess?.Invoke(this);
            }
            else if (CheckConditions(failConditions, false))
            {
                OnFail?.Invoke(this);
            }
        }

        bool CheckConditions(List<CSQuestCondition> conditions, bool defaultResult)
        {
            // An empty list gives the default result, so a node without success conditions
            // succeeds on the first check and an empty fail list never fails.
            if (conditions.Count == 0)
                return defaultResult;

            var ret = true;

            foreach (var condition in conditions)
            {
                // &= still calls every condition's Check, so each condition's side effects, such
                // as finishing its quest items, run even after an earlier one failed.
                ret &= condition.Check();
            }

            return ret;
        }

        private void Update()
        {
            if (GameManager.Paused)
            {
                return;
            }

            foreach (var r in reminders)
            {
                r.Tick(Time.unscaledDeltaTime);
            }
        }
    }
}
