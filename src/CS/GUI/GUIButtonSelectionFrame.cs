/*
 * Shows a frame image around a selected UI element only while the game is under joystick control,
 * and hides it on any deselect; a missing image makes both handlers do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI
{
    public class GUIButtonSelectionFrame : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private Image buttonSelectedFrameImage;

        public void OnSelect(BaseEventData eventData)
        {
            if (!Game.Input.JoystickControl || buttonSelectedFrameImage == null)
                return;
                
            buttonSelectedFrameImage.enabled = true;
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (buttonSelectedFrameImage == null)
                return;
                
            buttonSelectedFrameImage.enabled = false;
        }
    }
}
