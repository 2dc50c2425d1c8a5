/*
 * Accept-or-cancel popup. Show activates it, fills the title and description, and stores the two
 * callbacks, replacing those of any earlier call. Either button runs its callback, if one is set,
 * and then hides the popup.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza
{
    [AddComponentMenu("UI Pizza Purchase Popup")]
    public class RecipePurchasePopup : MonoBehaviour
    {
        [SerializeField]
        protected TextMeshProUGUI txtTitle;

        [SerializeField]
        protected TextMeshProUGUI txtDescription;

        [SerializeField]
        protected Button btnAccept;

        [SerializeField]
        protected Button btnCancel;

        protected Action onAccept;
        protected Action onCancel;

        void Awake()
        {
            // Buttons are wired once in Awake, and only those assigned in the inspector.
            if (btnAccept != null) btnAccept.onClick.AddListener(AcceptAction);
            if (btnCancel != null) btnCancel.onClick.AddListener(CancelAction);
        }

        public virtual void Show(string title = "", string description = "", Action onAccept = null, Action onCancel = null)
        {
            gameObject.SetActive(true);
            this.onAccept = onAccept;
            this.onCancel = onCancel;

            txtTitle.text = title;
            txtDescription.text = description;
            
            // For any controller other than the mouse, the accept button gets focus so it can be
            // confirmed without a pointer.
            if (Game.Input.CurrentControllerType != Rewired.ControllerType.Mouse)
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(btnAccept.gameObject);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The callback runs before Hide, so it still sees the popup active.
        /// </summary>
        protected virtual void AcceptAction()
        {
            onAccept?.Invoke();
            Hide();
        }

        protected virtual void CancelAction()
        {
            onCancel?.Invoke();
            Hide();
        }
    }
}
