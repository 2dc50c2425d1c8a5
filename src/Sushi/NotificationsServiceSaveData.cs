/*
 * Converts the per-type badge maps to a flat list of (id, type) pairs for saving and rebuilds the
 * maps from that list on load. SaveData appends every active badge of each type. LoadData wipes
 * all maps and replays the pairs through AddBadge so counts are recomputed. AfterLoad hands the
 * loaded pack to the live notifications service.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sushi
{
    /// <summary>
    /// Id + badge type
    /// </summary>
    public readonly struct NotificationBadgeId
    {
        public readonly int id;
        public readonly BadgeType badgeType;

        public NotificationBadgeId(int id, BadgeType badgeType)
        {
            this.id = id;
            this.badgeType = badgeType;
        }
    }

    [System.Serializable]
    public class NotificationsServiceSaveData : ISavePack
    {
        public List<BadgeSaveData> badges = new List<BadgeSaveData>();

        [System.Serializable]
        public struct BadgeSaveData
        {
            public int id;
            public BadgeType badgeType;

            public BadgeSaveData(int id, BadgeType badgeType)
            {
                this.id = id;
                this.badgeType = badgeType;
            }
        }

        public ISavePack SaveData(Dictionary<BadgeType, BadgeNotificationsData> badgeDataByType)
        {
            foreach (BadgeType badgeType in SushiNotificationsService.BadgeTypes)
            {
                // Indexing throws if the dictionary lacks any value of BadgeType, so the
                // dictionary must hold an entry for every type.
                var dataIter = badgeDataByType[badgeType].ActiveBadges
                    .Select(x => new BadgeSaveData(x, badgeType));

                // AddRange appends to the existing list, so each call expects a fresh instance, as
                // the service creates one per save.
                badges.AddRange(dataIter);
            }

            return this;
        }

        public void LoadData(Dictionary<BadgeType, BadgeNotificationsData> badgeDataByType)
        {
            foreach (var badgeData in badgeDataByType.Values)
            {
                badgeData.Clear();
            }

            foreach (var badge in badges)
            {
                // Duplicate pairs change nothing, since a second AddBadge on an active id leaves
                // the count as it is.
                badgeDataByType[badge.badgeType].AddBadge(badge.id);
            }            
        }

        #region ISavePack

        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;

            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }

        public void BeforeSave()
        {
        }

        public void AfterLoad()
        {
            Game.CurrentSushiGameService?.Notifications?.SetDataFromSave(this);
        }

        #endregion ISavePack
    }
}
