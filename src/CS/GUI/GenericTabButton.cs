/*
 * Represents one tab. Init stores its index and the owner's click callback and hooks the sibling
 * Button, so clicks are reported to the owner, which decides selection. SetSelected raises the C#
 * event first, then the matching UnityEvent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CS.GUI
{
    public class GenericTabButton : MonoBehaviour
    {
        public UnityEvent onButtonSelected;
        public UnityEvent onButtonDeselected;

        private Button button;
        private Action<GenericTabButton> onClick;

        public int TabIndex { get; private set; }
        public bool IsSelected { get; private set; }
        public event Action<GenericTabButton> SelectedChanged;

        /// <summary>
        /// Checks activeSelf, not activeInHierarchy, so a button under an inactive parent still
        /// counts as active.
        /// </summary>
        public bool IsActive => enabled && gameObject.activeSelf;

        private void Start()
        {
            // Replays the current state, so inspector-bound listeners apply the initial look even
            // if SetSelected already ran during the owner's Awake.
            InvokeUnityEvent();
        }

        public void Init(int tabIndex, Action<GenericTabButton> onClick)
        {
            TabIndex = tabIndex;
            this.onClick = onClick;
            // Expects a Button on the same GameObject.
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        public virtual void SetSelected(bool value)
        {
            IsSelected = value;
            SelectedChanged?.Invoke(this);
            InvokeUnityEvent();
        }

        private void InvokeUnityEvent()
        {
            if (IsSelected)
            {
                onButtonSelected.Invoke();
            }
            else
            {
                onButtonDeselected.Invoke();
            }
        }

        private void OnClick()
        {
            onClick?.Invoke(this);
        }
    }
}
