/*
 * Holds the active tutorial highlight requests and tells listeners when one is added or removed;
 * highlight components query it by request type.
 */
using System;
using System.Collections.Generic;
using LanleTix;

namespace CS.GUI
{
    public class UITutorialHighlightController : TemporalSingleton<UITutorialHighlightController>
    {
        public event Action<UITutorialHighlightData> HighlightAppeared;
        public event Action<UITutorialHighlightData> HighlightDisappeared;

        public IReadOnlyList<UITutorialHighlightData> HighlightRequestsRead
        {
            get { return HighlightRequests; }
        }

        private List<UITutorialHighlightData> HighlightRequests
        {
            get; set;
        } = new List<UITutorialHighlightData>();

        /// <summary>
        /// Duplicates are kept, so the same request can be listed twice.
        /// </summary>
        public void AddHighlight(UITutorialHighlightData data)
        {
            HighlightRequests.Add(data);
            HighlightAppeared?.Invoke(data);
        }

        /// <summary>
        /// Removes the first equal entry; the event fires even when nothing was listed.
        /// </summary>
        public void RemoveHighlight(UITutorialHighlightData data)
        {
            HighlightRequests.Remove(data);
            HighlightDisappeared?.Invoke(data);
        }

        public void ClearAllHighlights()
        {
            while (HighlightRequests.Count > 0)
            {
                // Each entry is removed before its event fires, so listeners that re-check already
                // see it gone; there is one event per entry.
                UITutorialHighlightData data = HighlightRequests[0];
                HighlightRequests.RemoveAt(0);
                HighlightDisappeared?.Invoke(data);
            }
        }

        /// <summary>
        /// Returns a new list of the requests whose runtime type is T or derives from it, in
        /// insertion order.
        /// </summary>
        public List<T> GetAllHighlightRequests<T>() where T : UITutorialHighlightData
        {
            List<T> requests = new List<T>();
            foreach (UITutorialHighlightData request in HighlightRequests)
            {
                if (request is T data)
                {
                    requests.Add(data);
                }
            }

            return requests;
        }
    }
}
