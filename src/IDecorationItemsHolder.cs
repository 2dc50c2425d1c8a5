/*
 * Holds a list of attached decoration items, with add and remove calls and a search by item type.
 * Events fire for collection changes and for each item added or removed. Decorations can also
 * register a mesh collider for collision prediction and later be detached from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IDecorationItemsHolder
{
    event Action OnDecorationsCollectionChanged;

    event Action<IDecorationItem> OnDecorationItemAdded;

    event Action<IDecorationItem> OnDecorationItemRemoved;

    List<IDecorationItem> AttachedItemsCollection { get; }

    void AddItem(IDecorationItem item);

    void RemoveItem(IDecorationItem item);

    List<T> FindDecorationItems<T>() where T : IDecorationItem;

    void AddDecorationPredictCollisionCollider(IDecorationItem decoration,
        MeshCollider collider);

    void DetachPridictCollisionCollider(IDecorationItem decoration);
}
