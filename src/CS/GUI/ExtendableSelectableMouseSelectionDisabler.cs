/*
 * Disables selection on the sibling IExtendableSelectable while the current input controller is
 * the mouse, and enables it for any other controller type. Changes are followed through the
 * Game.Input controller-changed event.
 */
using Rewired;
using UnityEngine;

namespace CS.GUI
{
    [RequireComponent(typeof(IExtendableSelectable))]
    public class ExtendableSelectableMouseSelectionDisabler : MonoBehaviour
    {
        private IExtendableSelectable selectable;

        private void Awake()
        {
            selectable = GetComponent<IExtendableSelectable>();
        }

        private void OnEnable()
        {
            Game.Input.OnControllerChanged += OnControllerChanged;
            // Applied once on enable, because the event only reports later changes.
            OnControllerChanged(Game.Input.CurrentControllerType);
        }

        private void OnDisable()
        {
            Game.Input.OnControllerChanged -= OnControllerChanged;
        }

        private void OnControllerChanged(ControllerType controllerType)
        {
            selectable.AllowSelection = ControllerType.Mouse!=(controllerType);
        }
    }
}
