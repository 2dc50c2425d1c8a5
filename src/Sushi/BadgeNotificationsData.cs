/*
 * Tracks which integer ids carry an active badge for one badge type, keeping a running count
 * beside the id map so the count needs no scan. Adds and clears return whether the state really
 * changed, which callers use to decide whether to raise change events.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sushi
{
    [Serializable]
    public class BadgeNotificationsData
    {
        /// <summary>
        /// Cleared ids stay in the map as false rather than being removed, so only true values
        /// count as active.
        /// </summary>
        private Dictionary<int, bool> entries = new Dictionary<int, bool>();

        public int BadgeCount { get; private set; }

        public IEnumerable<int> ActiveBadges => entries.Where(x => x.Value).Select(x => x.Key);

        /// <returns>True if the badge was not activated before the call</returns>
        public bool AddBadge(int id)
        {
            if (entries.TryGetValue(id, out bool isActive) == false || isActive == false)
            {
                entries[id] = true;
                BadgeCount++;
                return true;
            }

            return false;
        }

        /// <returns>True if the badge was activated before the call</returns>
        public bool ClearBadge(int id)
        {
            if (entries.TryGetValue(id, out bool isActive) && isActive == true)
            {
                entries[id] = false;
                BadgeCount--;
                return true;
            }

            return false;
        }

        public bool HasBadge(int id)
        {
            return entries.TryGetValue(id, out bool isActive) && isActive;
        }

        public void Clear()
        {
            entries.Clear();
            BadgeCount = 0;
        }
    }
}
