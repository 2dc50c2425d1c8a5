/*
 * Task elements that drive the tutorial UI highlight controller: one clears all highlights, and
 * the rest add a highlight described by typed data. On Apply the generic base adds the highlight.
 * When removeHighlightOnQuestEnd is set, it ties removal to a QuestStep, either the assigned one
 * or one found among the parents. If that step is already done, the highlight is removed at once;
 * otherwise removal waits for the step's onComplete event, and the handler then unsubscribes
 * itself.
 */
using CS.GUI;
using CS.Quests;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSClearUIHighlights : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool atFinale;
        
        public bool AtFinale => atFinale;
        
        [ContextMenu("Apply")]
        public void Apply()
        {
            LanleTix.TemporalSingleton<UITutorialHighlightController>.Me.ClearAllHighlights();
        }
    }
    
    /// <summary>
    /// Each subclass fixes the highlight data type. Its override only calls the base method and
    /// carries the Apply context menu attribute, which the base method lacks.
    /// </summary>
    public class CSTSPizzaMobileAppUIHighlight : CSTSUIHighlightBase<UIPizzaTutorialMobileAppButtonHighlightData>
    {
        [ContextMenu("Apply")]
        public override void Apply()
        {
            base.Apply();
        }
    }
    
    public class CSTSPizzaPerkRewardUIHighlight : CSTSUIHighlightBase<UIPizzaTutorialPerkRewardHighlightData>
    {
        [ContextMenu("Apply")]
        public override void Apply()
        {
            base.Apply();
        }
    }
    
    public class CSTSPizzaRecipeUIHighlight : CSTSUIHighlightBase<UIPizzaTutorialRecipeHighlightData>
    {
        [ContextMenu("Apply")]
        public override void Apply()
        {
            base.Apply();
        }
    }
    
    public class CSTSStandardUIHighlight : CSTSUIHighlightBase<UITutorialStandardHighlightData>
    {
        [ContextMenu("Apply")]
        public override void Apply()
        {
            base.Apply();
        }
    }
    
    public abstract class CSTSUIHighlightBase<T> : MonoBehaviour, ICookSchoolTaskSetupElement where T : UITutorialHighlightData
    {
        [ConditionalHide(false, ConditionalSourceField = "removeHighlightOnQuestEnd", HideInInspector = true)]
        [SerializeField]
        private bool searchOwnerQuestStepInParent = true;
        [ConditionalHide(false, ConditionalSourceField = "searchOwnerQuestStepInParent", ConditionalSourceField2 = "removeHighlightOnQuestEnd", InverseCondition1 = true, HideInInspector = true)]
        [SerializeField]
        private QuestStep ownerQuestStep;
        [SerializeField]
        private bool removeHighlightOnQuestEnd;
        [SerializeField]
        private T highlightData;

        public virtual void Apply()
        {
            LanleTix.TemporalSingleton<UITutorialHighlightController>.Me.AddHighlight(this.highlightData);
            
            // A step found in a parent is cached in the field, so the parent search happens only
            // while the field is still null.
            if(this.ownerQuestStep == null && searchOwnerQuestStepInParent)
            {
                this.ownerQuestStep = this.GetComponentInParent<QuestStep>();
            }
            
            if (ownerQuestStep != null && removeHighlightOnQuestEnd)
            {
                // A step that is already done removes the highlight straight away instead of
                // subscribing.
                if (ownerQuestStep.Done)
                {
                    LanleTix.TemporalSingleton<UITutorialHighlightController>.Me.RemoveHighlight(this.highlightData);
                }
                else
                {
                    ownerQuestStep.onComplete += this.OwnerQuestStepHandleOnComplete;
                }
            }
        }

        private void OwnerQuestStepHandleOnComplete()
        {
            if (this.ownerQuestStep != null)
            {
                // Unsubscribing inside the handler makes each subscription fire its removal only
                // once.
                ownerQuestStep.onComplete -= this.OwnerQuestStepHandleOnComplete;
            }
            LanleTix.TemporalSingleton<UITutorialHighlightController>.Me.RemoveHighlight(this.highlightData);
        }
    }
}
