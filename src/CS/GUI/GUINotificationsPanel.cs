/*
 * Stacks order and pinned-recipe notifications in a vertical column, sliding each new one in from
 * the side at the top. A notification is made from a template and wrapped in a new socket by a
 * coroutine, then queued in awaitingSockets. Update brings queued sockets in one at a time and
 * clears sockets that became empty, moving the rest to close the gap. blockNotificationChanges is
 * shared by these coroutines and Update, so one move runs at a time, each holding it for half a
 * real-time second. Order notifications also raise tutorial hints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.GUI
{
    public class GUINotificationsPanel : MonoBehaviour
    {
        private static GUINotificationsPanel me;

        public static GUINotificationsPanel Me
        {
            get
            {
                // Found by a scene search on first access and cached; stays null if no panel
                // exists.
                if (me == null)
                {
                    me = FindObjectOfType<GUINotificationsPanel>();
                }

                return me;
            }
        }

        [SerializeField] private GUINotificationWithOrders ordersNotificationTemplate;
        [SerializeField] private GUINotificationWithRecipeTemplate recipePinnedNotificationTemplate;
        [SerializeField] private GUINotificationSocket socketTemplate;
        [SerializeField] private GUINotificationFameLevel famelTemplate;

        /// <summary>
        /// Sockets already shown in the column, searched by the cancellation and overtime checks.
        /// </summary>
        private List<GUINotificationSocket> spawnedSockets = new List<GUINotificationSocket>();
        /// <summary>
        /// Sockets waiting to be shown, taken in arrival order by Update.
        /// </summary>
        private List<GUINotificationSocket> awaitingSockets = new List<GUINotificationSocket>();
        private bool blockNotificationChanges;
        
        public float verticalSpacing = 8;
        
        /// <summary>
        /// World-space x where a new socket appears before sliding to the panel's x.
        /// </summary>
        private float socketOffset = -200;

        public void Notify(NotificationType type, object arg)
        {
            GUINotificationBase resultNotification = null;
            
            // Only the four order types spawn anything here; any other type leaves
            // resultNotification null, so no hint is raised.
            switch (type)
            {
                case NotificationType.NewOrder:
                    resultNotification = SendOrderNotification(arg, OrderNotificationType.New);
                    break;
                
                case NotificationType.NearEndOrder:
                    resultNotification = SendOrderNotification(arg, OrderNotificationType.NearEnd);
                    break;
                
                case NotificationType.OvertimeOrder:
                    resultNotification = SendOrderNotification(arg, OrderNotificationType.Overtime);
                    break;
                
                case NotificationType.CancelledOrder:
                    resultNotification = SendOrderNotification(arg, OrderNotificationType.Cancelled);
                    break;
            }
            
            if (resultNotification && type != NotificationType.Malfunction && type != NotificationType.NewFameLevel)
            {
                LanleTix.Singleton<Hintorial>.Me.Raise(HintorialType.Notification, new HintorialArgs("hintorial_notification", "", null));
            }

            if (resultNotification)
            {
                // The order-family hint is raised when one notification holds more than one order.
                if (resultNotification is GUINotificationWithOrders && (resultNotification as GUINotificationWithOrders).Count > 1)
                {
                    LanleTix.Singleton<Hintorial>.Me.Raise(HintorialType.NotificationFamilyOrder, new HintorialArgs("hintorial_notificationFamily", "", null));
                }

                if (type == NotificationType.CancelledOrder)
                {
                    LanleTix.Singleton<Hintorial>.Me.Raise(HintorialType.NotificationOrderCancelled, new HintorialArgs("hintorial_notificationCancel", "", null));
                }
            }
        }
        
        public void NotifyRecipePinned(Recipe recipe)
        {
            SendRecipePinnedNotification(recipe);            
        }

        private void SendRecipePinnedNotification(Recipe recipe)
        {
            SpawnRecipePinnedNotification().ShowOrder(recipe, Constants.Me.NotificationDuration, transform.position);
        }

        private GUINotificationWithRecipeTemplate SpawnRecipePinnedNotification()
        {
            return SpawnNotification(recipePinnedNotificationTemplate);
        }

        private GUINotificationWithOrders SendOrderNotification(object arg, OrderNotificationType type)
        {
            Recipe recipe = arg as Recipe;
            
            // A non-Recipe argument spawns nothing and returns null.
            if (recipe == null)
            {
                return null;
            }

            var spawnedNotification = SpawnOrderNotification();
            spawnedNotification.ShowOrder(recipe, type, Constants.Me.NotificationDuration, transform.position);

            return spawnedNotification;
        }

        private GUINotificationSocket SpawnSocket()
        {
            var newSocket = Instantiate(socketTemplate);
            newSocket.transform.SetParent(this.transform, false);
            newSocket.transform.position = new Vector3(socketOffset, transform.position.y, 0);
     
            return newSocket;
        }

        private void RemoveEmptySockets()
        {
            // Empty sockets are collected first, then destroyed and dropped, so the list is not
            // changed while it is being filtered.
            var toRemove = spawnedSockets.Where(x => x.Empty).ToList();
            toRemove.ForEach(x => x.Destroy());
            spawnedSockets.RemoveAll(x => toRemove.Contains(x));
        }

        private IEnumerator PutNotificationInSocket(GUINotificationBase notif)
        {
            // The notification is adopted at once, but the socket joins the queue only after two
            // end-of-frame waits, with empty sockets pruned just before.
            GUINotificationSocket socket = SpawnSocket();
            socket.Adopt(notif);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            RemoveEmptySockets();
            awaitingSockets.Add(socket);
        }

        private IEnumerator BringNewNotification(GUINotificationSocket socket)
        {
            // Holding the lock stops Update from starting another arrival or clear until the
            // half-second slide is over. Waiting in real time keeps this working while game time
            // is paused.
            blockNotificationChanges = true;
            Vector3 showPosition = new Vector3(this.transform.position.x, this.transform.position.y, 0);

            // A cancellation takes the slot of the overtime notice for the same recipe and breaks
            // that notice instead of pushing the stack down. If no such notice exists, it shows at
            // the top and pushes the others down.
            if (socket.notification is GUINotificationWithOrders {Type: OrderNotificationType.Cancelled} notification)
            {
                bool replacedOvertime = false;
                foreach (var check in spawnedSockets)
                {
                    if (check.notification is GUINotificationWithOrders ordersNotification && ordersNotification.MyRecipe == notification.MyRecipe && ordersNotification.Type == OrderNotificationType.Overtime)
                    {
                        showPosition.y = check.transform.position.y;
                        check.notification.Break();
                        replacedOvertime = true;
                        break;
                    }
                }

                if (!replacedOvertime)
                {
                    MoveExistingNotificationsDown(socket.HeightInWorldSpace);
                }
            }
            else
            {
                MoveExistingNotificationsDown(socket.HeightInWorldSpace);
            }
            
            // Slides to the panel's position, or to the replaced overtime notice's y for a
            // cancellation.
            socket.RunToPositionHorizontal(showPosition);
            spawnedSockets.Add(socket);
            yield return new WaitForSecondsRealtime(0.5f);
            blockNotificationChanges = false;
        }

        private T SpawnNotification<T>(T template) where T : GUINotificationBase
        {
            var notification = Instantiate(template);
            StartCoroutine(PutNotificationInSocket(notification));

            return notification;
        }

        private GUINotificationWithOrders SpawnOrderNotification()
        {
            return SpawnNotification(ordersNotificationTemplate);
        }
        
        private void MoveExistingNotificationsDown(float height)
        {
            foreach (var socket in spawnedSockets)
            {
                // Each shown socket targets its current y minus the new height and the spacing;
                // with height 60 and the default spacing of 8 it moves 68 units down.
                socket.RunToPositionVertical(new Vector3(this.transform.position.x, socket.transform.position.y - height - verticalSpacing, 0));
            }
        }
        
        private void MoveNotificationUp(GUINotificationSocket socket, float height)
        {
            // Mirror of the downward move, used to close the gap left by a removed socket.
            socket.RunToPositionVertical(new Vector3(this.transform.position.x, socket.transform.position.y + height + verticalSpacing, 0));
        }

        private IEnumerator ClearSocket(GUINotificationSocket socket)
        {
            blockNotificationChanges = true;
            // Removal waits for the end of the frame, so Update's loop over spawnedSockets
            // finishes before the list changes.
            yield return new WaitForEndOfFrame();
            spawnedSockets.Remove(socket);
            socket.Destroy();

            // Sockets with a lower y sit below the removed one and move up by its height. The
            // query runs lazily in the loop, after the removal.
            var remainingUpperSockets = spawnedSockets.Where(x => x.transform.position.y < socket.transform.position.y);
            
            foreach (var check in remainingUpperSockets)
            {
                MoveNotificationUp(check, socket.HeightInWorldSpace);
            }
            
            yield return new WaitForSecondsRealtime(0.5f);
            blockNotificationChanges = false;
        }

        public void CheckForOvertime(Recipe r)
        {
            foreach (var check in spawnedSockets)
            {
                // Every overtime notice for this recipe is broken one second later through
                // Game.Coroutines.
                if (check.notification is GUINotificationWithOrders notify && notify.MyRecipe == r && notify.Type == OrderNotificationType.Overtime)
                {
                    Game.Coroutines.StartWaitForSeconds(() =>
                    {
                        notify.Break();
                    }, 1);
                }
            }
        }

        private void Update()
        {
            // At most one queued socket starts per frame, and none while an arrival or clear holds
            // the lock.
            if (awaitingSockets.Count > 0 && !blockNotificationChanges)
            {
                StartCoroutine(BringNewNotification(awaitingSockets[0]));
                awaitingSockets.RemoveAt(0);
            }

            if (!blockNotificationChanges)
            {
                // ClearSocket sets the lock before its first yield, but this loop does not
                // re-check it. So every empty socket found in the same frame gets its own
                // ClearSocket.
                foreach (var check in spawnedSockets)
                {
                    if (check.Empty)
                    {
                        StartCoroutine(ClearSocket(check));
                    }
                }
            }
        }
    }
}
