public partial class Heap<T> where T : IHeapItem<T>
{
    /// <summary>
    /// Fixed-capacity array laid out as a binary heap. The children of slot i are 2i + 1 and 2i +
    /// 2, and each item's Index matches its slot.
    /// </summary>
    T[] items;
    
    public int Count { get; private set; }

    public Heap(int size)
    {
        this.items = new T[size];
    }

    public void Add(T item)
    {
        // The item goes into the first free slot and climbs; Count grows after SortUp, which does
        // not read it.
        item.Index = Count;
        items[Count] = item;
        SortUp(item);
        Count++;
    }

    public T RemoveFirst()
    {
        T first = items[0];
        // The last item moves to the root and sinks to restore order.
        Count--;
        items[0] = items[Count];
        items[0].Index = 0;
        SortDown(items[0]);
        return first;
    }

    /// <summary>
    /// The item only climbs, so this suits items whose priority has risen.
    /// </summary>
    public void Update(T item)
    {
        SortUp(item);
    }

    public bool Contains(T item)
    {
        // The check uses the item's own Index rather than scanning the array.
        return object.Equals(items[item.Index], item);
    }

    void SortDown(T item)
    {
        while (true)
        {
            int childLeftIndex = item.Index * 2 + 1;
            int childRightIndex = item.Index * 2 + 2;
            int swapIndex = 0;

            if (childLeftIndex < Count)
            {
                swapIndex = childLeftIndex;

                // The item sinks toward whichever child ranks higher.
                if (IsRightChildWithHigherPriority(childLeftIndex, childRightIndex))
                {
                    swapIndex = childRightIndex;
                }

                if (item.CompareTo(items[swapIndex]) < 0)
                {
                    Swap(item, items[swapIndex]);
                }
                else
                {
                    return;
                }

            }
            else
            {
                return;
            }
        }
    }

    void SortUp(T item)
    {
        // The parent of slot 4 is (4 - 1) / 2 = 1. At the root, integer division gives 0, so the
        // item meets itself, CompareTo returns 0, and the loop stops.
        int parentIndex = GetParentIndex(item);

        while (true)
        {
            T parentItem = items[parentIndex];
            if (item.CompareTo(parentItem) > 0)
            {
                Swap(item, parentItem);
            }
            else
            {
                break;
            }
            parentIndex = GetParentIndex(item);
        }
    }

    bool IsRightChildWithHigherPriority(int childLeftIndex, int childRightIndex)
    {
        return childRightIndex < Count && items[childLeftIndex].CompareTo(items[childRightIndex]) < 0;
    }

    int GetParentIndex(T item)
    {
        return (item.Index - 1) / 2;
    }

    void Swap(T itemA, T itemB)
    {
        items[itemA.Index] = itemB;
        items[itemB.Index] = itemA;
        int itemAIndex = itemA.Index;
        itemA.Index = itemB.Index;
        itemB.Index = itemAIndex;
    }
}
