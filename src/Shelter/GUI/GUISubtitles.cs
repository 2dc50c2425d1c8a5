/*
 * Shows timed subtitles against a video clock. SetData filters and sorts the entries, then each
 * UpdateTime shows the latest started entry until its time runs out or a later one starts. SetData
 * must run before UpdateTime, since the sorted list is created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shelter.GUI
{
    public class GUISubtitles : MonoBehaviour
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI subtitles;
        [SerializeField] private CS.GUI.VisibilityControllerMono subtitleVisibilityController;
        [Tooltip("Default time a subtitle will remain on screen.")] [SerializeField] private float subtitleDisappearTime = 3f;


        private List<CS.GUI.ISubtitleEntry> sortedSubtitles;
        private CS.GUI.ISubtitleEntry currentlyDisplayedEntry;

        public event Action<CS.GUI.ISubtitleEntry> SubtitleActivated;

        void Start()
        {
            subtitleVisibilityController.SetVisible(false);
        }

        public void SetData(IReadOnlyList<CS.GUI.ISubtitleEntry> subtitlesData)
        {
            if (subtitlesData == null)
            {
                sortedSubtitles = new List<CS.GUI.ISubtitleEntry>();
            }
            else
            {
                // Drops entries with an empty LocId or a negative time; sorting lets the backward
                // search return at the first match.
                sortedSubtitles = subtitlesData.Where(x => !string.IsNullOrEmpty(x.LocId) && x.AppearanceTime >= 0).OrderBy(x => x.AppearanceTime).ToList();
            }

            UpdateTime(0);
        }

        public void UpdateTime(float elapsedTimeInSeconds)
        {
            int latestSubtitleIndex = GetLatestSubtitleIndex(elapsedTimeInSeconds);

            // With entries at 2 s (duration 0, so 3 s default) and 4 s: nothing shows at 1.5 s,
            // the first at 3 s, the second at 4.5 s. The start test is strict, so an entry at 0 s
            // appears only after 0.
            if (latestSubtitleIndex == -1 || GetSubtitleFadeTime(sortedSubtitles[latestSubtitleIndex]) < elapsedTimeInSeconds)
            {
                UpdateGui(null);
                return;
            }

            var nextEntry = sortedSubtitles[latestSubtitleIndex];
            UpdateGui(nextEntry);
        }

        int GetLatestSubtitleIndex(float elapsedTimeInSeconds)
        {
            for (int i = sortedSubtitles.Count - 1; i >= 0; i--)
            {
                if (sortedSubtitles[i].AppearanceTime < elapsedTimeInSeconds)
                {
                    return i;
                }
            }

            return -1;
        }

        void UpdateGui(CS.GUI.ISubtitleEntry subtitleEntry)
        {
            // For the same entry, nothing is redone and the event does not fire again.
            if (currentlyDisplayedEntry == subtitleEntry)
                return;

            currentlyDisplayedEntry = subtitleEntry;

            if (subtitleEntry == null)
            {
                SetSubtitlesVisible(false);
                return;
            }

            subtitles.text = subtitleEntry.LocId;
            SetSubtitlesVisible(true);
            SubtitleActivated?.Invoke(subtitleEntry);
        }

        void SetSubtitlesVisible(bool value)
        {
            subtitleVisibilityController.SetVisibleAnimated(value, default);
        }

        float GetSubtitleFadeTime(CS.GUI.ISubtitleEntry subtitleEntry)
        {
            return subtitleEntry.AppearanceTime + (subtitleEntry.Duration > 0 ? subtitleEntry.Duration : subtitleDisappearTime);
        }
    }
}
