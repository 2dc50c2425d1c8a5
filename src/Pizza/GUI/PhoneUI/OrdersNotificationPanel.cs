/*
 * Shows phone notifications one at a time and keeps the rest in a first-in, first-out queue.
 * QueueNotification shows a notification at once when none is current. Otherwise it merges
 * counter-only entries (those with null data) for the same app, or replaces a current counter-only
 * entry, and queues everything else. The owner must call UpdatePanel every frame. Once the current
 * notification has been visible long enough, UpdatePanel hides the panel or plays the re-notify
 * animation and shows the next queued entry after a short delay. The runtime type of the
 * notification's data picks the sub-panel and the PhoneController notification mode. Opening a
 * phone window drops the current entry and the whole queue.
 */
using Baking.GUI.PhoneUI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza.GUI.PhoneUI {

    public class OrdersNotificationPanel : MonoBehaviour, IPhoneNotificationPanel {

        [SerializeField] private RectTransform mainPanel;

        [SerializeField] private RectTransform newOrderPanel;
        [SerializeField] private RectTransform deliveredOrderPanel;
        [SerializeField] private RectTransform questPanel;
        [SerializeField] private RectTransform questPanelUpper;

        [SerializeField] private Image mainIcon;
        [SerializeField] private Text mainCounter;

        [SerializeField] private OrderElementBase newOrderElement;
        [SerializeField] private ArchivedOrderElement deliveredOrderElement;
        [SerializeField] private PizzaQuestNotificationElement questElement;
        [SerializeField] private PizzaQuestNotificationElement questElementUpper;

        /// <summary>
        /// Seconds of accumulated UpdatePanel time before the current notification is hidden or
        /// replaced by the next queued one.
        /// </summary>
        [SerializeField] private float hideNotificationAfterTime;
        /// <summary>
        /// Seconds between starting the re-notify animation and swapping in the next queued
        /// notification.
        /// </summary>
        [SerializeField] private float renotifyDelay = 0.25f;

        /// <summary>
        /// Duration of each slide of the full-view quest panel, both down and back up.
        /// </summary>
        [SerializeField] private float fullViewNotifySpeed = 0.5f;
        /// <summary>
        /// Time the full-view quest panel stays lowered between its two slides.
        /// </summary>
        [SerializeField] private float fullViewNotifyTime = 2.0f;

        /// <summary>
        /// Sum of the deltaTime values passed to UpdatePanel while the current notification is
        /// shown; ClearCurrent sets it back to zero.
        /// </summary>
        private float notificationVisibleForTime;
        /// <summary>
        /// The head node is the next entry shown by ReNotifyRoutine.
        /// </summary>
        private LinkedList<NotificationData> queuedNotifications = new LinkedList<NotificationData>();

        /// <summary>
        /// True while ReNotifyRoutine is waiting; UpdatePanel checks it and skips, so the routine
        /// is not restarted on every frame of the delay.
        /// </summary>
        private bool renotificating;
        private Coroutine renotificationRoutine;

        private NotificationData? CurrentNotification { get; set; }

        public bool Visible => CurrentNotification != null;

        protected void Start() {
            PhoneController.Me.WindowOpened += ClearQueue;
        }

        public void QueueNotification(NotificationData notification) {
            // The main panel is activated even when the notification ends up queued or merged
            // rather than shown.
            if (mainPanel != null) {
                mainPanel.gameObject.SetActive(true);
            }

            if (CurrentNotification == null) {
                ShowNotification(notification);
                return;
            }

            // Merge case: a counter-only entry for the same app is already waiting, so its count
            // is replaced by the newer one rather than added to it. For example, a queued count of
            // 2 becomes 5 for a new count of 5. Any guarantees a node for this app exists, so the
            // loop below cannot walk past the end of the list.
            if (queuedNotifications.Any(x => x.mobileApp == notification.mobileApp && x.data == null) && notification.data == null) {
                var node = queuedNotifications.First;
                while (node.Value.mobileApp != notification.mobileApp) {
                    node = node.Next;
                }
                var queued = node.Value;
                queued.count = notification.count;
                // The changed copy is written back into the node so the queued entry holds the new
                // count.
                node.Value = queued;
                return;
            }

            // A counter-only notification for the app already on screen is replaced at once.
            // ShowNotification also restarts its visibility timer.
            if ((CurrentNotification?.mobileApp == notification.mobileApp)
                && (CurrentNotification?.data == null)
                && (notification.data == null)) {

                ShowNotification(notification);
                return;
            }


            queuedNotifications.AddLast(notification);
        }

        /// <summary>
        /// Does nothing while no notification is shown or while a re-notify is pending, so the
        /// timer only runs for a notification that is actually displayed.
        /// </summary>
        public void UpdatePanel(float deltaTime) {
            if (CurrentNotification == null || renotificating) {
                return;
            }

            notificationVisibleForTime += deltaTime;

            // For example, with hideNotificationAfterTime 3 and a deltaTime of about 0.016, this
            // branch is reached after roughly 188 frames.
            if (notificationVisibleForTime >= hideNotificationAfterTime) {
                if (queuedNotifications.Count == 0) {
                    ResetPanel();
                    return;
                }

                PhoneController.Me?.ReNotifyAnimation();

                // Any earlier routine is stopped first so that at most one swap is pending at a
                // time.
                if (renotificationRoutine != null) {
                    Game.Coroutines.StopCoroutine(renotificationRoutine);
                }

                renotificationRoutine = Game.Coroutines.StartCoroutine(ReNotifyRoutine());
            }
        }

        /// <summary>
        /// The flag is set before the wait so UpdatePanel stays idle during the delay. The queue is
        /// not empty here, because UpdatePanel only starts this routine when entries are queued and
        /// ClearQueue stops it before emptying the queue.
        /// </summary>
        private IEnumerator ReNotifyRoutine() {
            renotificating = true;
            yield return new WaitForSeconds(renotifyDelay);
            ClearCurrent();
            ShowNotification(queuedNotifications.First.Value);
            queuedNotifications.RemoveFirst();
            renotificating = false;
            renotificationRoutine = null;
        }

        /// <summary>
        /// Clears the state at once but hides the panels only after 0.3 seconds of real time, and
        /// only if no notification has become current meanwhile. ShowNotification calls this and
        /// then sets a new current entry, so the delayed check finds Visible true and leaves the
        /// panel up.
        /// </summary>
        public void ResetPanel() {
            ClearCurrent();

            //panel has to disapear for 0.3s  
            Game.Coroutines.StartWaitForSecondsRealtime(() => {
                if (!Visible) {
                    ForceHide();
                }
            }, 0.3f);
        }

        /// <summary>
        /// Only resets state; no panel is hidden here.
        /// </summary>
        public void ClearCurrent() {
            CurrentNotification = null;
            notificationVisibleForTime = 0f;
        }

        /// <summary>
        /// Deactivates the main panel and the three notification sub-panels; questPanelUpper is not
        /// touched.
        /// </summary>
        public void ForceHide() {
            if (mainPanel != null) {
                mainPanel.gameObject.SetActive(false);
            }

            newOrderPanel.gameObject.SetActive(false);
            deliveredOrderPanel.gameObject.SetActive(false);
            questPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs on each phone WindowOpened. It drops the current and queued notifications and
        /// cancels a pending re-notify so the routine cannot later dequeue from the emptied list.
        /// </summary>
        private void ClearQueue() {
            ClearCurrent();
            queuedNotifications.Clear();

            renotificating = false;
            if (renotificationRoutine != null) {
                Game.Coroutines.StopCoroutine(renotificationRoutine);
            }

            renotificationRoutine = null;

            if (newOrderPanel.gameObject.activeSelf) {
                newOrderPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// All sub-panels are hidden first, so only the one picked below is visible.
        /// CurrentNotification must be set after ResetPanel, because ResetPanel clears it through
        /// ClearCurrent.
        /// </summary>
        private void ShowNotification(NotificationData notification) {
            newOrderPanel.gameObject.SetActive(false);
            deliveredOrderPanel.gameObject.SetActive(false);
            questPanel.gameObject.SetActive(false);

            ResetPanel();
            CurrentNotification = notification;

            // The case is chosen by the data's runtime type. Null shows the counter panel with all
            // three modes off, and each other case turns on exactly one mode. Data of any other
            // type matches no case, so no sub-panel is shown and the modes stay unchanged.
            switch (notification.data) {
                case null: {
                        ShowMainNotification(notification);
                        PhoneController.Me.MediumNotificationMode(false);
                        PhoneController.Me.BigNotificationMode(false);
                        PhoneController.Me.QuestNotificationMode(false);
                    }
                    break;
                case PizzaOrder order: {
                        ShowNewOrderNotification(order);
                        PhoneController.Me.MediumNotificationMode(true);
                        PhoneController.Me.BigNotificationMode(false);
                        PhoneController.Me.QuestNotificationMode(false);
                    }
                    break;
                case OrderSummaryData summary: {
                        ShowDeliveredOrderNotification(summary);
                        PhoneController.Me.MediumNotificationMode(false);
                        PhoneController.Me.BigNotificationMode(true);
                        PhoneController.Me.QuestNotificationMode(false);
                    }
                    break;
                case PizzaQuest quest: {
                        ShowQuestNotification(quest);
                        PhoneController.Me.MediumNotificationMode(false);
                        PhoneController.Me.BigNotificationMode(false);
                        PhoneController.Me.QuestNotificationMode(true);
                   }
                   break;
            }
        }

        private void ShowMainNotification(NotificationData notification) {
            if (mainPanel != null) {
                mainPanel.gameObject.SetActive(true);
            }

            mainIcon.sprite = notification.sprite;
            // The counter shows the count as a plain integer string, for example "3".
            mainCounter.text = notification.count.ToString();
        }

        private void ShowNewOrderNotification(PizzaOrder order) {
            newOrderPanel.gameObject.SetActive(true);
            newOrderElement.SetData(order);
        }

        private void ShowDeliveredOrderNotification(OrderSummaryData orderData) {
            deliveredOrderPanel.gameObject.SetActive(true);
            // The delivered panel reuses the archived order element and is fed the order taken
            // from the summary.
            deliveredOrderElement.SetData(orderData.PizzaOrder);
        }

        private void ShowQuestNotification(PizzaQuest quest) {
            questPanel.gameObject.SetActive(true);
            // The element reads quest progress from the QuestsManager of the registered
            // PizzaService.
            questElement.Refresh(Game.Services.GetService<PizzaService>().QuestsManager, quest);
        }

        /// <summary>
        /// Kept so a slide still running can be ended before a new one starts.
        /// </summary>
        private Sequence notifySequence;
        public void ShowQuestNotificationInFullView() {
            var questsManager = Game.Services.GetService<PizzaService>().QuestsManager;
            // Always shows the quest manager's last completed quest, independent of the
            // notification queue.
            questElementUpper.Refresh(questsManager, questsManager.LastCompletedQuest);

            // Kill(true) completes the old sequence, whose last step returns the panel to its rest
            // position. initPos is therefore read from the resting place and not from mid-slide.
            notifySequence?.Kill(true);

            var initPos = questPanelUpper.transform.localPosition;
            // The lowered position is one panel height below the rest position; for example, with
            // rest at (0, 500) and a height of 120 it is (0, 380).
            var moveDown = initPos + Vector3.down * ((RectTransform)questPanelUpper.transform).sizeDelta.y;
            // The panel slides down, holds by tweening to the same point for fullViewNotifyTime,
            // then slides back. With the defaults that takes 0.5 + 2 + 0.5 = 3 seconds.
            notifySequence = DOTween.Sequence()
                .Append(questPanelUpper.transform.DOLocalMove(moveDown, fullViewNotifySpeed))
                .Append(questPanelUpper.transform.DOLocalMove(moveDown, fullViewNotifyTime))
                .Append(questPanelUpper.transform.DOLocalMove(initPos, fullViewNotifySpeed));
        }

    }

}
