/*
 * Gathers a task's behaviour from child components. Setup elements run on Begin, finale elements
 * run on Finale, finish conditions are checked by IsFinished, and reminders tick every unpaused
 * frame. Init collects all of these once, including inactive children, and splits the setup
 * elements by AtFinale. IsFinished requires every condition to pass and latches a true result.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using CS.Quests;
using UnityEngine;
using UnityEngine.UI;

using LanleTix;

namespace CS.CookingSchool
{
    /// <summary>
    /// Represents cooking school class task
    /// </summary>
    public class CookSchoolTask : MonoBehaviour
    {
        private ICookSchoolTaskSetupElement[] setup;
        private ICookSchoolTaskSetupElement[] finale;
        private ICookSchoolTaskFinishCondition[] conditions;

        private bool initialized;

        private CookSchoolTaskReminder[] reminders;

        /// <summary>
        /// Reports whether any setup element is a quest condition; it is false before Init.
        /// </summary>
        public bool ContainsQuests => setup != null && setup.Any(x => x is CSQuestCondition);

        private bool done;

        public bool Done
        {
            get
            {
                return done;
            }
            private set
            {
                done = value;
            }
        }

        public void Init()
        {
            if (!initialized)
            {
                var all = GetComponentsInChildren<ICookSchoolTaskSetupElement>(true);
                var setUpList = new List<ICookSchoolTaskSetupElement>();
                var finaleList = new List<ICookSchoolTaskSetupElement>();

                foreach (var element in all)
                {
                    var elementWithFinaleSetupState = element as ICookSchoolTaskSetupOrFinaleElement;
                    // Elements without AtFinale, and those whose AtFinale is false, run at setup;
                    // only those with AtFinale true go to finale.
                    if (elementWithFinaleSetupState == null || !elementWithFinaleSetupState.AtFinale)
                    {
                        setUpList.Add(element);
                        continue;
                    }

                    if (elementWithFinaleSetupState.AtFinale)
                    {
                        finaleList.Add(element);
                    }
                }

                this.setup = setUpList.ToArray();
                this.finale = finaleList.ToArray();
                
                conditions = GetComponentsInChildren<ICookSchoolTaskFinishCondition>(true);
                reminders = GetComponentsInChildren<CookSchoolTaskReminder>(true);

                initialized = true;
            }
        }

        private void Update()
        {
            if (GameManager.Paused)
            {
                return;
            }
            // Reminders advance on unscaled delta time, but they stop while GameManager.Paused is
            // set.
            for (var i = 0; i < reminders.Length; i++)
            {
                reminders[i].Tick(Time.unscaledDeltaTime);
            }
        }

        private void Awake()
        {
            Init();
        }

        public virtual void Begin()
        {
            // The initialized flag turns this repeated call into a no-op after the first Init.
            Init();
            for (var i = 0; i < this.setup.Length; i++)
            {
                this.setup[i].Apply();
            }
        }

        public bool IsFinished()
        {
            if (done)
            {
                return true;
            }
            var result = true;
            // All conditions are evaluated even after one fails, so every Check runs on each poll.
            for (var i = 0; i < conditions.Length; i++)
            {
                if (!conditions[i].Check())
                {
                    result = false;
                }
            }
            // Once true, done short-circuits later calls, and nothing here sets it back to false.
            done = result;
            return result;
        }

        public void Finale()
        {
            for (var i = 0; i < this.finale.Length; i++)
            {
                this.finale[i].Apply();
            }
        }
    }
}
