/*
 * Button that paints its own image sprite for the normal, hover, pressed and disabled looks, using
 * a set given to UpdateButtonTargetGraphics; the sprites are null until then. The pointer
 * overrides skip the base Selectable handlers and do nothing while the button is not interactable.
 * Under gamepad control, Update shows the highlighted sprite while this object is the event
 * system's current selection and the normal sprite otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Configuration;

namespace CS.GUI
{
    public class SpriteSwapButton : Button
    {
        private Sprite normalSprite;
        private Sprite highlightedSprite;
        private Sprite pressedSprite;
        private Sprite disabledSprite;

        /// <summary>
        /// Remembers whether the pointer is inside, so a release returns to highlighted rather than
        /// normal.
        /// </summary>
        private bool isHovered;

        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (!interactable)
            {
                return;
            }

            image.sprite = this.highlightedSprite;
            isHovered = true;
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            if (!interactable)
            {
                return;
            }

            this.image.sprite = this.normalSprite;
            isHovered = false;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (!interactable)
            {
                return;
            }

            // On release the pressed sprite is replaced by hover or normal, depending on
            // isHovered.
            UpdateButtonSprite();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!this.interactable)
            {
                return;
            }

            this.image.sprite = this.pressedSprite;
        }

        public void UpdateButtonSprite()
        {
            this.image.sprite = this.isHovered ? this.highlightedSprite : this.normalSprite;
        }

        public void UpdateButtonInteractivity(bool shouldBeEnabled)
        {
            this.interactable = shouldBeEnabled;
            // Because the pointer handlers ignore input while not interactable, the disabled
            // sprite stays until the button is re-enabled here.
            this.image.sprite = shouldBeEnabled ? this.normalSprite : this.disabledSprite;
        }

        public void UpdateButtonTargetGraphics(ButtonStatesImagesSet targetGraphicsSet)
        {
            this.highlightedSprite = targetGraphicsSet.HighlightedSprite;
            this.pressedSprite = targetGraphicsSet.PressedSprite;
            this.disabledSprite = targetGraphicsSet.DisabledSprite;
            this.normalSprite = targetGraphicsSet.NormalSprite;
        }

        private void Update()
        {
            if (!Game.Input.JoystickControl || !interactable)
            {
                return;
            }

            // Sprites are compared before assignment, so nothing is rewritten on frames where the
            // look is already right.
            if (EventSystem.current.currentSelectedGameObject != gameObject)
            {
                if (image.sprite != normalSprite)
                {
                    image.sprite = normalSprite;
                }

                return;
            }

            if (image.sprite != highlightedSprite)
            {
                image.sprite = highlightedSprite;
            }
        }
    }
}
