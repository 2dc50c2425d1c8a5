/*
 * Renders one app icon on the phone home screen with a badge showing the app's notification count,
 * and reports hover and selection to the phone so it can show or hide the app's name. SetData must
 * run before Start, because Start subscribes to the global count-changed event and immediately
 * refreshes the badge from ParentApp.
 */
using Baking.Phone;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI
{
    public class MobileAppButton : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler
    {
        public Button button;
        [SerializeField]
        Image image;
        [SerializeField]
        GameObject notification;
        [SerializeField]
        Text notificationsValue;

        public MobileApp ParentApp { get; private set; }

        void Start()
        {
            // Subscribed here and removed in OnDestroy, so a destroyed button is no longer called
            // when counts change.
            MobileNotifications.OnNotificationCountChanged += OnNotificationCountChange;
            OnNotificationCountChange();
        }

        void OnDestroy()
        {
            MobileNotifications.OnNotificationCountChanged -= OnNotificationCountChange;
        }

        public void SetData(MobileAppData appData, MobileApp app, UnityAction onClick)
        {
            image.sprite = appData.icon;
            // Clearing first means a reused button fires only the latest callback, not every one
            // ever assigned to it.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(onClick);
            ParentApp = app;
        }

        void OnNotificationCountChange()
        {
            int notificationsCount = ParentApp.GetNotificationsInApp();
            // The badge is hidden at zero; the text is still written so it is current when the
            // badge reappears.
            notification.SetActive(notificationsCount > 0);
            notificationsValue.text = notificationsCount.ToString();
        }
        
        public void OnSelect(BaseEventData eventData)
        {
            PhoneController.Me.ShowAppName(ParentApp.Name);
        }
        
        public void OnDeselect(BaseEventData eventData)
        {
            PhoneController.Me.HideAppName();
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hovering selects the button, which sends mouse input through OnSelect just like
            // gamepad navigation.
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}
