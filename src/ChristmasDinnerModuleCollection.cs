/*
 * A dictionary keyed by Type that holds the dinner modules so callers fetch one by its concrete
 * type; SetDefaultDataAll and InitializeAll visit each stored value that implements
 * IChristmasDinnerModule, in dictionary enumeration order.
 */
using System;
using System.Collections.Generic;

public class ChristmasDinnerModuleCollection<T> where T : IChristmasDinnerModule
{
    private Dictionary<Type, object> collection;

    public ChristmasDinnerModuleCollection()
    {
        collection = new Dictionary<Type, object>();
    }

    public T this[T item]
    {
        set => collection[typeof(T)] = value;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if T0 is already registered.
    /// </summary>
    public void Add<T0, T2>(T2 item)
    {
        collection.Add(typeof(T0), item);
    }

    /// <summary>
    /// Throws KeyNotFoundException when T0 was never added, and InvalidCastException when the
    /// stored value is not a T0.
    /// </summary>
    public T0 Get<T0>()
    {
        return (T0) collection[typeof(T0)];
    }

    public void Initialize<T0>()
    {
        (Get<T0>() as IChristmasDinnerModule)?.Initialize();
    }

    public void SetDefaultDataAll()
    {
        foreach (var data in collection)
        {
            (data.Value as IChristmasDinnerModule)?.SetDefaultData();
        }
    }

    public void InitializeAll()
    {
        foreach(var data in collection)
        {
            (data.Value as IChristmasDinnerModule)?.Initialize();
        }
    }
}
