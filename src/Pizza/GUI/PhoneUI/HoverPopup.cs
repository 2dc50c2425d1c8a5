/*
 * Popup that fills a title and a description label and places itself near the mouse or, under
 * joystick control, near the selected UI object; in both cases the position is shifted by the
 * inspector offset.
 */
namespace Pizza.GUI.PhoneUI
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using LanleTix;
    
    public class HoverPopup : UIBehaviour
    {
        [SerializeField] 
        private AutoLocalizedTextMeshProUGUI titleLabel = null;
        [SerializeField] 
        private AutoLocalizedTextMeshProUGUI descriptionLabel = null;
        [SerializeField]
        private Vector2 offset = default;

        public void Show(string title, string description)
        {
            // The position is set before the popup is activated, so it appears already in place.
            RefreshPosition();
            
            titleLabel.text = title;
            descriptionLabel.text = description;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void RefreshPosition()
        {
            if (!Game.Input.JoystickControl)
            {
                transform.position = Input.mousePosition.Add(offset);
                return;
            }

            if (EventSystem.current.currentSelectedGameObject!=null)
            {
                transform.position = EventSystem.current.currentSelectedGameObject.transform.position.Add(offset);
            }
            else
            {
                // With a joystick but nothing selected, it falls back to the last position of the
                // fake canvas pointer.
                transform.position = FakeCanvasPointer.lastPointerPosition.Add((Vector3)offset);
            }
        }
    }
}
