/*
 * Event hub for the in-game smartphone. General use, opening each application or the special order
 * details, and closing or hiding a window are each raised through a matching Notify method. No
 * event carries arguments, so listeners learn only that the action happened.
 */
using System;

namespace Baking.GameplayFlow
{
    public class BakingSmartphoneEvents
    {
        public event Action SmartphoneUsed;
        public event Action SmartphoneRecipesApplicationOpened;
        public event Action SmartphoneSocialApplicationOpened;
        public event Action SmartphoneSpecialOrdersApplicationOpened;
        public event Action SmartphoneSpecialOrdersDetailsOpened;
        public event Action SmartphoneShopApplicationOpened;
        public event Action SmartphonePerkApplicationOpened;
        public event Action SmartphoneHashtagsApplicationOpened;
        public event Action SmartphoneTutorialApplicationOpened;

        /// <summary>
        /// Closing and hiding are distinct events, and no application-opened notifier raises either
        /// of them.
        /// </summary>
        public event Action SmartphoneCloseWindow;
        public event Action SmartphoneHideWindow;

        /// <summary>
        /// Each notifier raises only its own event. Opening an application does not also raise
        /// SmartphoneUsed, so a caller that wants both must call both.
        /// </summary>
        public void NotifySmartphoneUsed()
        {
            SmartphoneUsed?.Invoke();
        }

        public void NotifySmartphoneRecipesApplicationOpened()
        {
            SmartphoneRecipesApplicationOpened?.Invoke();
        }

        public void NotifySmartphoneSocialApplicationOpened()
        {
            SmartphoneSocialApplicationOpened?.Invoke();
        }

        public void NotifySmartphoneSpecialOrdersApplicationOpened()
        {
            SmartphoneSpecialOrdersApplicationOpened?.Invoke();
        }

        public void NotifySmartphoneSpecialOrdersDetailsOpened()
        {
            SmartphoneSpecialOrdersDetailsOpened?.Invoke();
        }

        public void NotifySmartphoneShopApplicationOpened()
        {
            SmartphoneShopApplicationOpened?.Invoke();
        }

        public void NotifySmartphonePerkApplicationOpened()
        {
            SmartphonePerkApplicationOpened?.Invoke();
        }

        public void NotifySmartphoneHashtagsApplicationOpened()
        {
            SmartphoneHashtagsApplicationOpened?.Invoke();
        }

        public void NotifySmartphoneTutorialApplicationOpened()
        {
            SmartphoneTutorialApplicationOpened?.Invoke();
        }

        /// <summary>
        /// This method drops the Smartphone prefix from its name but raises SmartphoneCloseWindow;
        /// NotifyHideWindow likewise raises SmartphoneHideWindow.
        /// </summary>
        public void NotifyCloseWindow()
        {
            SmartphoneCloseWindow?.Invoke();
        }

        public void NotifyHideWindow()
        {
            SmartphoneHideWindow?.Invoke();
        }
    }
}
