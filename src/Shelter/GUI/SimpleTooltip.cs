/*
 * Shows a controlled object while the pointer is over this UI element and hides it when the
 * pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Shelter.GUI
{
   
    public class SimpleTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject controlledObject;

        private void Show()
        {
            controlledObject.SetActive(true);
        }

        private void Hide()
        {
            controlledObject.SetActive(false);
        }

        /// <summary>
        /// Starts hidden each time it is enabled, so the tooltip never begins visible.
        /// </summary>
        private void OnEnable()
        {
            Hide();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Show();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Hide();
        }
    }
}
