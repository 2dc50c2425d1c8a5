/*
 * Base component for quest conditions: it sits under a quest step, owns the quest items it creates
 * and reports completion through a shared static callback. Subclasses fill createdQuests in Apply
 * and call FinishQuests when their own test passes.
 */
using System;
using System.Collections.Generic;
using CS.CookingSchool;
using UnityEngine;

namespace CS.Quests
{
    public class CSQuestCondition : MonoBehaviour, ICookSchoolTaskSetupElement, ICookSchoolTaskFinishCondition
    {
        public QuestStep TargetStep { get; set; }
        protected List<QuestItem> createdQuests = new List<QuestItem>();

        [HideInInspector] public List<QuestStep> NextSteps;

        public static Action OnAnyQuestFinished;

        public virtual void Apply()
        {
            // TargetStep comes from the parent step's own TargetStep, not from the parent itself.
            var s = GetComponentInParent<QuestStep>();

            if (s != null)
            {
                TargetStep = s.TargetStep;
            }
        }


        protected virtual void InvokeOnAnyQuestFinished()
        {
            OnAnyQuestFinished?.Invoke();
            // The static delegate is cleared after it is invoked, so each subscriber fires at most
            // once.
            OnAnyQuestFinished = null;
        }

        public virtual bool Check()
        {
            // TrueForAll is true on an empty list, so this guard keeps a condition with no items
            // from passing.
            if (createdQuests.Count == 0)
                return false;

            if (!AllQuestsFinished()) 
                return false;

            InvokeOnAnyQuestFinished();

            return true;
        }

        [ContextMenu("FinishQuests")]
        protected void FinishQuests()
        {
            foreach (var quest in createdQuests)
            {
                quest.FinishQuest();
            }

            InvokeOnAnyQuestFinished();
        }

        protected bool AllQuestsFinished()
        {
            return createdQuests.TrueForAll(x => x.Done);
        }
    }
}
