/*
 * Heap element: comparable to its own type and storing its heap index.
 */
using System;

public interface IHeapItem<T> : IComparable<T>
{
    int Index { get; set; }
}
