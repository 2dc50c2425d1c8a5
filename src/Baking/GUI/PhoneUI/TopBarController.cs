/*
 * Runs the phone's top bar: a row of status icons added and removed by sprite, a clock label and a
 * notifications counter. Each frame Update reads the current game time, formats it and passes it
 * to UpdateTime, which checks it against a 24-hour pattern before writing the label; exceptions
 * are logged so later frames keep running. The counter follows the notification count change event
 * from Start until OnDestroy.
 */
using Baking.Phone;
using BC.GamingPlatforms;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI
{
    public class TopBarController : MonoBehaviour
    {
        [Header("Icons Controller")]
        [SerializeField] private Image iconPrefab;
        [SerializeField] private RectTransform leftIconsGroupParent;
        private List<Image> leftIcons = new List<Image>();

        [Header("Time Controller")]
        [SerializeField] private Text timeText;
        /// <summary>
        /// Accepts two-digit hours 00 to 23 and two-digit minutes 00 to 59; e.g. "09:30" passes
        /// while "9:30" and "24:00" fail.
        /// </summary>
        private const string timeFormat = @"^([0-1][0-9]|2[0-3]):[0-5][0-9]$";
        private Regex timeRegex = new Regex(timeFormat);

        [Header("Notifications Controller")]
        [SerializeField] private GameObject notificationsIcon;
        [SerializeField] private Text notificationsCountText;
        private const int maxNotificationsCount = 99;
        private const string maxNotificationsText = "99+";

        private void Start()
        {
            // Subscribes and then refreshes once, so the counter is right before the first change
            // event arrives.
            MobileNotifications.OnNotificationCountChanged += UpdateNotificationsCounter;
            UpdateNotificationsCounter();
        }

        private void OnDestroy()
        {
            MobileNotifications.OnNotificationCountChanged -= UpdateNotificationsCounter;
        }

        private void Update()
        {
            try
            {
                DateTimeTimeManager timeManager = Game.CurrentGameService?.Time as DateTimeTimeManager;
                if (timeManager != null)
                {
                    // "hh" is the 12-hour specifier, giving hours 01 to 12, which always fit the
                    // pattern.
                    UpdateTime(timeManager.CurrentDateTime.ToString("hh:mm"));
                }
            }
            catch (Exception ex)
            {
                // Logs any exception, including the one UpdateTime throws for a bad format,
                // instead of letting it escape Update.
                Debug.LogException(ex);
            }
        }

        public void AddIcon(Sprite sprite)
        {
            Image newIcon = Instantiate(iconPrefab, leftIconsGroupParent);
            newIcon.sprite = sprite;
            leftIcons.Add(newIcon);
        }

        /// <summary>
        /// Compares sprites by reference; returns false without adding when any current icon
        /// already uses the sprite.
        /// </summary>
        public bool AddIconIfNotShown(Sprite sprite)
        {
            foreach (Image icon in leftIcons)
            {
                if (icon.sprite == sprite)
                {
                    return false;
                }
            }

            AddIcon(sprite);
            return true;
        }

        public bool RemoveIcon(Sprite sprite)
        {
            for (int i = 0; i < leftIcons.Count; i++)
            {
                if (leftIcons[i].sprite == sprite)
                {
                    // Drops only the first match from the list and destroys its instantiated
                    // Image object.
                    Destroy(leftIcons[i].gameObject);
                    leftIcons.RemoveAt(i);
                    return true;
                }
            }
            // No icon used the sprite, so nothing was removed.
            return false;
        }

        private void UpdateTimeText(string time)
        {
            timeText.text = time;
        }
        public void UpdateTime(int time)
        {
            // Takes total minutes; e.g. 605 gives 10 hours and 5 minutes, written as "10:5"
            // because neither part is zero-padded, and this path skips the pattern check.
            int hours = time / 60;
            int min = time % 60;
            string result = hours.ToString() + ":" + min.ToString();
            UpdateTimeText(result);
        }
        public void UpdateTime(int hours, int minutes)
        {
            // Joins the numbers as given, without padding or range checks.
            string result = hours.ToString() + ":" + minutes.ToString();
            UpdateTimeText(result);
        }
        public void UpdateTime(string time)
        {
            // Only strings matching the 24-hour pattern reach the label; anything else throws.
            if (timeRegex.IsMatch(time))
            {
                UpdateTimeText(time);
            }
            else
            {
                throw new Exception("Wrong time format: \"" + time + "\". Expected format: hh:mm");
            }
        }
        private void UpdateNotificationsCounter()
        {
            int notificationsCount = Game.KitchenServices.MobileNotifications.NotificationsCount;
            ToggleNotificationsIcon(notificationsCount > 0);

            // Counts above 99 show "99+"; e.g. 150 shows "99+", while 0 hides the icon and still
            // sets the text to "0".
            notificationsCountText.text = notificationsCount <= maxNotificationsCount ?
                notificationsCount.ToString() :
                maxNotificationsText;
        }
        public void ToggleNotificationsIcon(bool visible)
        {
            notificationsIcon.SetActive(visible);
        }
    }
}
