/*
 * A yes/no popup: Show stores one confirm and one cancel callback and activates the object. A
 * button click hides the popup and then runs the matching callback, and Hide clears both callbacks
 * so a stale one cannot fire after the popup closes. Button listeners are added in Awake and
 * removed in OnDestroy, and a button left unassigned is skipped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.DaySummary
{
    /// <summary>
    /// Asks whether to finish the day. Confirm runs the confirm action, cancel the cancel action;
    /// both hide the popup.
    /// </summary>
    public class GUISushiDaySummaryFinishPopup : MonoBehaviour
    {
        [SerializeField]
        private Button confirmButton;

        [SerializeField]
        private Button cancelButton;

        private Action onConfirm;
        private Action onCancel;

        private void Awake()
        {
            if (confirmButton != null)
            {
                confirmButton.onClick.AddListener(ConfirmOnClick);
            }
            if (cancelButton != null)
            {
                cancelButton.onClick.AddListener(CancelOnClick);
            }
        }

        private void OnDestroy()
        {
            if (confirmButton != null)
            {
                confirmButton.onClick.RemoveListener(ConfirmOnClick);
            }
            if (cancelButton != null)
            {
                cancelButton.onClick.RemoveListener(CancelOnClick);
            }
        }

        public void Show(Action onConfirm, Action onCancel)
        {
            this.onConfirm = onConfirm;
            this.onCancel = onCancel;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            onConfirm = null;
            onCancel = null;
        }

        private void ConfirmOnClick()
        {
            // The callback is copied before Hide, which nulls the field. It is invoked after Hide
            // so it can call Show again without its new callbacks being cleared.
            Action action = onConfirm;
            Hide();
            action?.Invoke();
        }

        private void CancelOnClick()
        {
            Action action = onCancel;
            Hide();
            action?.Invoke();
        }
    }
}
