/*
 * Shows one phone notification at a time with its app icon and count, and queues the rest by app.
 * UpdatePanel must be called each frame with elapsed time; after hideNotificationAfterTime the
 * next queued item slides in through the secondary view and then takes over the main view, or the
 * panel resets when the queue is empty.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Baking.GUI.PhoneUI
{
    public class NotificationPanel : MonoBehaviour, IPhoneNotificationPanel
    {
        [SerializeField]
        RectTransform mainView;
        [SerializeField]
        RectTransform secondaryView;
        [SerializeField]
        SimpleUITweenAnimation secondaryViewAnimation;
        [SerializeField]
        Image mainIcon;
        [SerializeField]
        Image secondaryIcon;
        [SerializeField]
        Text mainCounter;
        [SerializeField]
        Text secondaryCounter;
        [SerializeField]
        float hideNotificationAfterTime;
        /// <summary>
        /// Holds at most one entry per app, because QueueNotification merges a repeat into the
        /// existing entry.
        /// </summary>
        private LinkedList<NotificationData> queuedNotifications = new LinkedList<NotificationData>();
        private float notificationVisibleForTime = 0;
        private NotificationData? CurrentNotification { get; set; }
        public bool Visible => CurrentNotification.HasValue;

        public void QueueNotification(NotificationData notification)
        {
            mainView.gameObject.SetActive(true);
            // With nothing showing, the new notification goes straight to the main view.
            if (!CurrentNotification.HasValue)
            {
                ShowNotification(notification, true);
            }
            else if (queuedNotifications.Any(x => x.mobileApp == notification.mobileApp))
            {
                // A queued entry for the same app is updated in place with the newer count instead
                // of adding another; for example, queued B with 2 becomes B with 5.
                var node = queuedNotifications.First;
                // Always finds a node, since the Any check above matched.
                while (node.Value.mobileApp != notification.mobileApp)
                {
                    node = node.Next;
                }
                // NotificationData is a value type, so the node's copy is edited and written back.
                var n = node.Value;
                n.count = notification.count;
                node.Value = n;
            }
            else if(CurrentNotification?.mobileApp == notification.mobileApp)
            {
                // A repeat for the app currently shown replaces it in the main view and restarts
                // its timer.
                ShowNotification(notification, true);
            }
            else
            {
                queuedNotifications.AddLast(notification);
            }
        }

        public void UpdatePanel(float deltaTime)
        {
            if (!CurrentNotification.HasValue)
            {
                return;
            }
            notificationVisibleForTime += deltaTime;
            // Once the summed deltaTime reaches the limit, the next queued item is shown and
            // removed from the front, or the panel resets if none are waiting.
            if (notificationVisibleForTime >= hideNotificationAfterTime)
            {
                if (queuedNotifications.Count == 0)
                {
                    ResetPanel();
                }
                else
                {                
                    ShowNotification(queuedNotifications.First.Value);
                    queuedNotifications.RemoveFirst();
                }            
            }
        }

        public void ResetPanel()
        {
            CurrentNotification = null;
            notificationVisibleForTime = 0;
            secondaryViewAnimation.ResetToStart(secondaryView);
            // The main view is hidden after 0.3 s of real time only if no new notification became
            // visible meanwhile, so a quick follow-up is not cut off.
            Game.Coroutines.StartWaitForSecondsRealtime(() =>
            {
                if (!Visible)
                {
                    mainView.gameObject.SetActive(false);
                }
            }, 0.3F);
        }

        public void ForceHide()
        {
            // Hidden immediately here, unlike the delayed hide in ResetPanel.
            mainView.gameObject.SetActive(false);
            ResetPanel();
        }

        private void ShowNotification(NotificationData notification, bool IsFirst = false)
        {
            notificationVisibleForTime = 0;
            CurrentNotification = notification;
            if (IsFirst)
            {
                ShowMainNotification(notification);
            }
            else
            {
                ShowNextNotification(notification);
            }        
        }

        private void ShowMainNotification(NotificationData notification)
        {
            mainView.gameObject.SetActive(notification.visible);
            mainIcon.sprite = notification.sprite;
            mainCounter.text = notification.count.ToString();
        }

        /// <summary>
        /// The secondary view animates in over the main one; when it finishes, the main view takes
        /// the new content and the secondary view is hidden.
        /// </summary>
        private void ShowNextNotification(NotificationData notification)
        {
            secondaryView.gameObject.SetActive(notification.visible);
            secondaryIcon.sprite = notification.sprite;
            secondaryCounter.text = notification.count.ToString();

            secondaryViewAnimation.ResetToStart(secondaryView);
            secondaryViewAnimation.AnimateToEnd(secondaryView, null, () =>
            {
                ShowMainNotification(notification);
                secondaryView.gameObject.SetActive(false);
            });
        }
    }
}
