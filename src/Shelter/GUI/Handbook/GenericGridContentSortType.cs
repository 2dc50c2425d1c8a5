/*
 * Sort orders for a generic grid: by date or by name, each both ways.
 */
namespace Shelter.GUI.Handbook {
    public enum GenericGridContentSortType {
        DateNewest, DateOldest, NameAscending, NameDescending
    }
}
