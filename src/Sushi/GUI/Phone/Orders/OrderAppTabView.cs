/*
 * Base class for the orders app's tabs. SetActive toggles the GameObject first and then runs the
 * show or hide hook, so OnShowView runs with the object already active. IsActive reads the
 * object's own active flag.
 */
using UnityEngine;

namespace Sushi.GUI.Phone.Orders
{
    public abstract class OrderAppTabView : MonoBehaviour
    {
        public bool IsActive => gameObject.activeSelf;

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
            if (value)
            {
                OnShowView();
            }
            else
            {
                OnHideView();
            }
        }

        public abstract void HandleJoystickInput();
        
        protected abstract void OnShowView();

        protected abstract void OnHideView();
    }
}
