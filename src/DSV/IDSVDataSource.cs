/*
 * Data source for a DSV list that gives the item count and fills a given item with the data at an
 * index.
 */
namespace DSV {
    public interface IDSVDataSource
    {
        int ItemCount { get; }
        void UpdateItem(IDSVItem item, int index);
    }
}
