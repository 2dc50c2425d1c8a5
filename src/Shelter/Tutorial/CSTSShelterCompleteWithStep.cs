/*
 * Makes the enclosing quest step complete as soon as another chosen step completes. Apply records
 * the nearest parent QuestStep and subscribes QuestForceComplete to completeWith's onComplete.
 * When that fires, the parent is flagged with SkipNext, force-completed and deactivated. OnDestroy
 * removes the subscription.
 */
using CS.CookingSchool;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterCompleteWithStep : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        #region Variables

        private QuestStep parent;

#pragma warning disable CS0649
        [SerializeField]
        private QuestStep completeWith;
#pragma warning restore CS0649

        #endregion

        public void Apply()
        {      
            // The parent is looked up on each Apply, so it is the QuestStep present when the task
            // is set up.
            parent = GetComponentInParent<QuestStep>();
     
            if (completeWith != null)
            {
                completeWith.onComplete += QuestForceComplete;
            }
        }

        private void QuestForceComplete()
        {
            if(parent != null)
            {
                // Avoiding null ref exceptions if the parent has been destroyed.
                parent.SkipNext = true;
                parent.ForceComplete();
                parent.gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            if (completeWith != null)
            {
                completeWith.onComplete -= QuestForceComplete;
            }
        }
    }
}
