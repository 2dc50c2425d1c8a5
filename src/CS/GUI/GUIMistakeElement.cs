/*
 * A mistake icon slot that shows a hover frame and reports its index to tooltip callbacks. Pointer
 * enter and exit, and keyboard or controller select and deselect, all lead to the same show and
 * hide steps.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI
{
    [RequireComponent(typeof(Selectable))]
    public class GUIMistakeElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public Image Frame;
        public Image MistakeImg;

        private Action<int> onHover;
        private int index;
        private Action onUnhover;

        /// <summary>
        /// The callbacks may be null; ShowHover and HideHover skip a missing one but still toggle
        /// the frame.
        /// </summary>
        public void SetTooltipActions(Action<int> onHover, int index, Action onUnhover)
        {
            this.onHover = onHover;
            this.index = index;
            this.onUnhover = onUnhover;
        }

        public void SetIcon(Sprite icon)
        {
            MistakeImg.sprite = icon;
            // A null sprite hides the whole slot, not just the image.
            gameObject.SetActive(MistakeImg.sprite != null);
        }

        private void ShowHover()
        {
            if (onHover != null) onHover(index);
            Frame.enabled = true;
        }

        private void HideHover()
        {
            if (onUnhover != null) onUnhover();
            Frame.enabled = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            ShowHover();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            HideHover();
        }

        public void OnSelect(BaseEventData eventData)
        {
            ShowHover();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            HideHover();
        }

        /// <summary>
        /// The conversion relies on RequireComponent to guarantee that a Selectable exists on this
        /// object.
        /// </summary>
        public static explicit operator Selectable(GUIMistakeElement element)
        {
            return element.GetComponent<Selectable>();
        }
    }
}
