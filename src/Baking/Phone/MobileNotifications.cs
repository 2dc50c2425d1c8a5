/*
 * Tracks pending phone notifications as a list of view types, with one entry per Notify call, so a
 * view notified twice counts twice in NotificationsCount. Each change raises the static
 * OnNotificationCountChanged. Notify<T> also resolves the view from PhoneController, runs its push
 * handling and raises OnNotify with its app. The list is cleared on Initialize and when leaving
 * the kitchen game. It is saved and restored through a pack that reads and writes the service
 * found through Game.KitchenServices.
 */
using System;
using System.Collections.Generic;
using Baking.GUI.PhoneUI;

namespace Baking.Phone
{
    public class MobileNotifications : IKitchenService, Initialization.IInitializable, ISaveable
    {
        /// <summary>
        /// Static, so subscribers hear changes from any instance and stay subscribed across
        /// instances.
        /// </summary>
        public static event Action OnNotificationCountChanged;
        public static event Action<MobileApp, MobileAppView> OnNotify;

        /// <summary>
        /// May hold duplicates. Remove drops one occurrence of a type, while RemoveAll drops every
        /// occurrence.
        /// </summary>
        private List<Type> notificationParents = new List<Type>();

        public IReadOnlyList<Type> NotificationParents => notificationParents;


        public int NotificationsCount => NotificationParents.Count;

        #region INITIALIZATION

        public bool Initialized { get; private set; }

        public void Initialize(Action initialized)
        {
            // Discards leftover entries and announces the count, so listeners start from zero.
            ClearAllNotifications();
            NotificationCountChange();

            Game.SaveLoadManager.RegisterToSave(this);

            Initialized = true;

            initialized?.Invoke();
        }

        public void Deinitialize()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);
            Initialized = false;
        }

        #endregion

        #region SAVE

        public bool DeinitializeOnGameLoad => true;

        public bool SaveInDefaultSave => false;

        public int SavePriority => 0;

        public ISavePack SaveYourself()
        {
            return new MobileNotificationsSave();
        }

        public class MobileNotificationsSave : ISavePack
        {
            public List<Type> notificationParents;

            /// <summary>
            /// Writes into the service found through Game.KitchenServices rather than into the
            /// saving instance, then raises the count event so listeners see the loaded list.
            /// </summary>
            public void AfterLoad()
            {
                Game.KitchenServices.MobileNotifications.notificationParents = notificationParents;
                Game.KitchenServices.MobileNotifications.NotificationCountChange();
            }

            public void BeforeSave()
            {
                // Shares the live list instance rather than a copy.
                notificationParents = Game.KitchenServices.MobileNotifications.notificationParents;
            }

            public bool BinaryData(out int id, out byte[] data)
            {
                data = null;
                id = int.MinValue;

                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }
        }

        #endregion

        #region SERVICE_LIFECYCLE

        public void HandleEnteringKitchenGame()
        {

        }

        public void HandleLeavingKitchenGame()
        {
            notificationParents.Clear();
        }
        public void HandleKitchenSceneLoaded() { }
        public void HandleKitchenSceneShown() { }

        #endregion

        #region NOTIFICATION_FEATURE

        private void NotificationCountChange()
        {
            OnNotificationCountChanged?.Invoke();
        }

        /// <summary>
        /// Toggling a view clears every pending entry for its exact runtime type.
        /// </summary>
        public void OnToggleViewAction(IMobileView view)
        {
            ClearNotificationsForView(view);
        }

        /// <summary>
        /// Removes a single entry for T, so further entries of T remain. The count event fires even
        /// when nothing was removed.
        /// </summary>
        public void ClearNotificationForView<T>()
            where T : IMobileView
        {
            notificationParents.Remove(typeof(T));
            NotificationCountChange();
        }
        public void ClearNotificationForView(IMobileView view)
        {
            notificationParents.Remove(view.GetType());
            NotificationCountChange();
        }
        public void ClearNotificationsForView(IMobileView view)
        {
            notificationParents.RemoveAll(x => x == view.GetType());
            NotificationCountChange();
        }

        public void ClearAllNotifications()
        {
            notificationParents.Clear();
            NotificationCountChange();
        }

        /// <summary>
        /// Records the view's runtime type, so notifications from different instances of one view
        /// type are pooled. The popup sound plays on every call.
        /// </summary>
        public void Notify(IMobileView view)
        {
            notificationParents.Add(view.GetType());
            NotificationCountChange();

            DarkTonic.MasterAudio.MasterAudio.PlaySound("UI Notification Popup");
        }

        public bool HasNotifications(IMobileView view)
        {
            return notificationParents.Contains(view.GetType());
        }


        /// <summary>
        /// Does nothing without a PhoneController. The view is recorded through Notify before its
        /// push handler runs and OnNotify is raised. OnNotify receives null as the app when
        /// ParentApp is not a MobileApp.
        /// </summary>
        public void Notify<T>()
        where T : MobileAppView, IPushNotification
        {
            if (PhoneController.Me == null)
            {
                return;
            }

            var view = PhoneController.Me.GetView<T>();
            Notify(view);
            if (view is IPushNotification notificationView)
            {
                notificationView.OnPushNotification();
                OnNotify?.Invoke(view.ParentApp as MobileApp, view);
            }
        }
        #endregion
    }
}
