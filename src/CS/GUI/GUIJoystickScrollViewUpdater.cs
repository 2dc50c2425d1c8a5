/*
 * Keeps the selected element of a scroll view in sight for keyboard and joystick players. The
 * instance Update, called each frame by its owner, nudges the content toward a selected button
 * that has left the region between two marker transforms. The static helpers work on the
 * ScrollRect's vertical normalized position instead. UpdateSelected gives focus to a default item
 * when nothing active is selected, then ScrollToObject scrolls by the least amount that shows the
 * item.
 */
using System.Collections.Generic;
using System.Linq;
using DSV;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI
{
    [System.Serializable]
    public class GUIJoystickScrollViewUpdater
    {
        [SerializeField] private RectTransform rtViewTop;
        [SerializeField] private RectTransform rtViewBottom;
        [SerializeField] private RectTransform rtContent;
        [Tooltip("Set when button is not centered with what you want to have in center.")]
        [SerializeField] private float bottomOffset;
        [Tooltip("Set when button is not centered with what you want to have in center.")]
        [SerializeField] private float topOffset;
        [SerializeField] private float buttonsMargin = 40.0f;
        [SerializeField] private float autoScrollSpeed = 10.0f;
        [SerializeField] private ScrollRect scrollRect;

        public float AutoScrollSpeed { get { return autoScrollSpeed; } }

        /// <summary>
        /// Invoke in Update() of your class.
        /// Scrollns scrollview content based on given selectables.
        /// </summary>
        public void Update(IEnumerable<GameObject> selectables, bool forceScrollViewUpdate = false)
        {
            // Nothing happens unless the current selection is one of the given selectables, so
            // other selections are ignored.
            if (Game.Input.CurrentControllerType == Rewired.ControllerType.Joystick || Game.Input.CurrentControllerType == Rewired.ControllerType.Keyboard || forceScrollViewUpdate)
            {
                if (selectables.Any(x => x == EventSystem.current.currentSelectedGameObject))
                {
                    UpdateScrollView(EventSystem.current.currentSelectedGameObject);
                }
            }
        }

        private void UpdateScrollView(GameObject button)
        {
            var t = button.transform as RectTransform as Transform;
            // Both deltas are world-space y distances; a negative bottomDelta means the button,
            // with its offset and margin, sits below the bottom marker.
            var bottomDelta = t.position.y + bottomOffset - buttonsMargin - rtViewBottom.position.y;
            var topDelta = t.position.y + topOffset + buttonsMargin - rtViewTop.position.y;

            // The 10-unit dead zone stops the content from jittering once the button is roughly in
            // view.
            if (bottomDelta < -10f)
            {
                // Stops at the scroll limit so the content is not pushed past the end.
                if (scrollRect != null && scrollRect.verticalNormalizedPosition <= 0.001f)
                    return;
                // The step is proportional to the distance: bottomDelta -100 with 0.016 s and
                // speed 10 moves the content up 16 units, so it eases in over several frames.
                // Unscaled time keeps this working while the game is paused.
                rtContent.transform.Translate(new Vector3(0f, -bottomDelta * Time.unscaledDeltaTime * AutoScrollSpeed));
            }
            else if (topDelta > 10f)
            {
                if (scrollRect != null && scrollRect.verticalNormalizedPosition >= 0.999f)
                    return;
                rtContent.transform.Translate(new Vector3(0f, -topDelta * Time.unscaledDeltaTime * AutoScrollSpeed));
            }
        }

        /// <summary>
        /// Selects first (in hierarchy) object of given list if there is no current button selected.
        /// </summary>
        public static GameObject UpdateSelected(ScrollRect scrollRect, IReadOnlyList<MonoBehaviour> contentElements)
        {
            // An empty list gives a null default, so nothing is selected when focus is lost.
            return UpdateSelected(scrollRect, contentElements.Count > 0 ? contentElements[0].gameObject : null);
        }

        public static void ScrollToObject(ScrollRect scrollRect, RectTransform centeredObject)
        {
            // Skips the scroll view itself and anything not inside its content.
            if (centeredObject == scrollRect.transform || !centeredObject.IsChildOf(scrollRect.content))
            {
                return;
            }
            float viewportHeight = scrollRect.viewport.rect.height;
            float contentHeight = scrollRect.content.rect.height;

            // Content that fits in the viewport cannot scroll.
            if (contentHeight <= viewportHeight)
            {
                return;
            }

            var targetRect = centeredObject.rect;

            // Adding contentHeight turns the centre's y in the content's own space into a distance
            // from the content's bottom when the content's pivot is at its top edge.
            var relativeCenterPoint = contentHeight + scrollRect.content.InverseTransformPoint(centeredObject.TransformPoint(targetRect.center)).y;

            // Get the bounds of the child within the scrollview space
            float bottomDelta = (relativeCenterPoint + targetRect.height / 2) / contentHeight;
            float topDelta = (relativeCenterPoint - targetRect.height / 2) / contentHeight;
            // viewportFraction is the share of the content visible at once.
            float viewportFraction = viewportHeight / contentHeight;

            float normalizedPosition = scrollRect.verticalNormalizedPosition;

            // Get the bounds of the contentRect within the scrollview space
            float viewMin = normalizedPosition * (1 - viewportFraction);
            // These map the normalized position to the visible span: at position 0.5 with
            // viewportFraction 0.25, the view covers 0.375 to 0.625 of the content height.
            float viewMax = normalizedPosition * (1 - viewportFraction) + viewportFraction;

            float scrollDelta = 0;
            // Only one edge is corrected, by the amount it lies outside, so an item already in
            // view leaves the position unchanged.
            if (bottomDelta > viewMax)
            {
                scrollDelta = bottomDelta - viewMax; // Move down
            }
            else if (topDelta < viewMin)
            {
                scrollDelta = topDelta - viewMin; // Move up
            }

            scrollRect.verticalNormalizedPosition += scrollDelta;
        }

        public static GameObject UpdateSelected(DynamicScrollView dsv)
        {
            return UpdateSelected(dsv.ScrollRect, dsv.FirstElement);
        }

        /// <summary>
        /// Selects default item if there is no current button selected.
        /// </summary>
        public static GameObject UpdateSelected(ScrollRect scrollRect, MonoBehaviour defaultItem)
        {
            if (defaultItem != null)
            {
                return UpdateSelected(scrollRect, defaultItem.gameObject);
            }

            // The cast picks the GameObject overload, which returns null when nothing is selected.
            return UpdateSelected(scrollRect, (GameObject) null);
        }

        public static GameObject UpdateSelected(ScrollRect scrollRect, GameObject defaultItem)
        {
            // Under mouse control the selection is returned as is, with no default selection and
            // no scrolling.
            if (!Game.Input.JoystickControl)
                return EventSystem.current.currentSelectedGameObject;

            var eventSystem = EventSystem.current;

            var currentSelected = eventSystem.currentSelectedGameObject;
            // An inactive selection counts as none, since it cannot be seen or navigated from.
            if (currentSelected == null || !currentSelected.activeInHierarchy)
            {
                if (defaultItem != null)
                {
                    currentSelected = defaultItem;
                    eventSystem.SetSelectedGameObject(currentSelected);
                }
                else
                {
                    return null;
                }
            }
            
            ScrollToObject(scrollRect, currentSelected.transform as RectTransform);

            return currentSelected;
        }
    }
}
