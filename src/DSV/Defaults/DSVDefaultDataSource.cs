using System.Collections.Generic;

namespace DSV.Defaults {
    /// <summary>
    /// Data source over a list that the owner fills in place; the view reads it on Refresh.
    /// </summary>
    public class DSVDefaultDataSource<T> : IDSVDataSource
    {
        public List<T> List { get; } = new List<T>();

        public int ItemCount => List.Count;

        public void UpdateItem(IDSVItem item, int index)
        {
            if (item is IDSVItem<T> typedItem)
            {
                typedItem.SetData(index, List[index]);
            }
        }
    }
}
