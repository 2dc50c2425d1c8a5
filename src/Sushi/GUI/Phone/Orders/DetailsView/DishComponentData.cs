/*
 * Immutable data for one dish component row: a localization id for its name, its icon, and the
 * localization ids of its remarks, which GUIDishComponent shows with a warning icon.
 */
using System.Collections.Generic;

namespace Sushi.GUI.Phone.Orders.DetailsView
{
    public class DishComponentData
    {
        public string NameLocId { get; }
        public UnityEngine.Sprite Icon { get; }
        public IReadOnlyList<string> RemarkLocIds { get; }

        public DishComponentData(string nameLocId, UnityEngine.Sprite icon, IReadOnlyList<string> remarkLocIds)
        {
            NameLocId = nameLocId;
            Icon = icon;
            RemarkLocIds = remarkLocIds;
        }
    }
}
