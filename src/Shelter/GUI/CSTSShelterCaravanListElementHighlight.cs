/*
 * Runs the tutorial highlight and can then scroll the caravan trade list so that the highlighted
 * entry comes into view. When tryScrollToElement is set, Apply subscribes to the shared
 * ElementHighlighted event. The handler waits for a caravan trade list element highlight,
 * unsubscribes itself, and then moves the list content to that entry.
 */
using CS.CookingSchool;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI
{
    public class CSTSShelterCaravanListElementHighlight :
        CSTSUIHighlightBase<UIShelterTutorialCaravanTradeListElementHighlightData>
    {
        [SerializeField] private bool tryScrollToElement;
        [SerializeField] private Vector2 scrollOffset;

        [ContextMenu("Apply")]
        public override void Apply()
        {
            base.Apply();
            if (tryScrollToElement)
            {
                // The handler stays subscribed until a caravan trade list element highlight is
                // raised, however many other highlights fire before then.
                UITutorialHighlightBase.ElementHighlighted += UITutorialHighlightBaseOnElementHighlighted;
            }
        }

        private void UITutorialHighlightBaseOnElementHighlighted(UITutorialHighlightBase highlight)
        {
            if (highlight is UIShelterTutorialCaravanTradeListElementHighlight elementHighlight)
            {
                // Unsubscribing before snapping limits each subscription to a single scroll.
                UITutorialHighlightBase.ElementHighlighted -= UITutorialHighlightBaseOnElementHighlighted;
                SnapTo(elementHighlight);
            }
        }

        void SnapTo(UIShelterTutorialCaravanTradeListElementHighlight element) 
        {
            // The highlight's parent is taken as the list element and that element's parent as the
            // scroll content. Both casts throw if those transforms are not RectTransforms.
            var listElementRectTransform = (RectTransform) element.transform.parent;
            var scrollRect = listElementRectTransform.GetComponentInParent<ScrollRect>();
            var contentPanel = (RectTransform) listElementRectTransform.parent;
           
            // Layout is forced first so that the positions read below match the current layout
            // rather than a stale one.
            Canvas.ForceUpdateCanvases();
            var targetOffsetFromContent = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position)
                                          - (Vector2)scrollRect.transform.InverseTransformPoint(listElementRectTransform.position);
            // X is cleared, so the content's horizontal position comes only from scrollOffset.x.
            targetOffsetFromContent.x = 0;
            contentPanel.anchoredPosition = targetOffsetFromContent + scrollOffset;
        }
    }
}
