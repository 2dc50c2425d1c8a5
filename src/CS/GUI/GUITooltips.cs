/*
 * Pointer-hover tooltip handlers built on one base, which calls two stored actions on pointer
 * enter and pointer exit. Subclasses fill those actions either from outside by injection or from
 * their own overridable methods. The text variant shows a content object next to itself under
 * another parent while hovered, and puts it back on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace CS.GUI
{
    public class GUITooltipHandlerBase : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        protected Action callOnHover;
        protected Action callOnHoverExit;

        /// <summary>
        /// Disabling drops both actions, so injected actions must be injected again after the
        /// object is re-enabled.
        /// </summary>
        protected void OnDisable()
        {
            callOnHover = null;
            callOnHoverExit = null;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            callOnHover?.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            callOnHoverExit?.Invoke();
        }
    }

    public class GUITooltipHandlerInjectable : GUITooltipHandlerBase
    {
        public void InjectHoverAction(Action actionToCall)
        {
            callOnHover = actionToCall;
        }

        public void InjectHoverExitAction(Action actionToCall)
        {
            callOnHoverExit = actionToCall;
        }
    }

    public class GUITooltipHandlerExtended : GUITooltipHandlerBase
    {
        /// <summary>
        /// The actions are rebound on every enable because OnDisable cleared them.
        /// </summary>
        protected void OnEnable()
        {
            callOnHover = OnHover;
            callOnHoverExit = OnHoverExit;
        }

        protected virtual void OnHover()
        {

        }

        protected virtual void OnHoverExit()
        {

        }
    }

    public class GUITooltipHandlerTextDisplayer : GUITooltipHandlerExtended
    {
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI text;

        [SerializeField]
        private GameObject content;

        [SerializeField]
        private Vector2 offset;

        [SerializeField]
        private Transform regularParent;

        private RectTransform contentRect;
        private RectTransform myRect;

        private Transform hoveredParent;

        private string desiredText;

        private void Start()
        {
            contentRect = content.GetComponent<RectTransform>();
            myRect = GetComponent<RectTransform>();
            // Cached once; the tooltip content is moved under this transform while the pointer
            // hovers.
            hoveredParent = GUIKitchen.Me.PizzaCustomMenu.transform;
        }

        protected override void OnHover()
        {
            content.SetActive(true);
            // Unity's SetParent keeps the world position by default, so this offset is applied in
            // the old parent's space before the move, and the content keeps its place on screen.
            contentRect.anchoredPosition = myRect.anchoredPosition + offset;
            content.transform.SetParent(hoveredParent);
            text.text = desiredText;
        }

        protected override void OnHoverExit()
        {
            content.SetActive(false);
            content.transform.SetParent(regularParent);
        }

        public void SetDesiredText(string localizationID)
        {
            // The text is looked up now but only shown on the next hover.
            desiredText = Localization.Get(localizationID);
        }
    }
}
