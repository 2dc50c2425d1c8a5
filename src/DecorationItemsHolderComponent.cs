/*
 * Keeps the decoration items attached to one holder, plus at most one prediction MeshCollider per
 * item. AddItem and RemoveItem act only when membership changes, then raise the per-item event
 * followed by OnDecorationsCollectionChanged. Removal also destroys that item's collider
 * GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class DecorationItemsHolderComponent : IDecorationItemsHolder
{
    /// <summary>
    /// Exposes the same list instance as AttachedItemsList, so direct changes through either raise
    /// no events.
    /// </summary>
    public List<IDecorationItem> AttachedItemsCollection => AttachedItemsList;
    public List<IDecorationItem> AttachedItemsList;
    public event Action OnDecorationsCollectionChanged;
    public event Action<IDecorationItem> OnDecorationItemAdded;
    public event Action<IDecorationItem> OnDecorationItemRemoved;
    public DecorationItemsHolderComponent() { AttachedItemsList = new List<IDecorationItem>(); }

    public void AddItem(IDecorationItem item) {
        if (!AttachedItemsList.Contains(item)) {
            AttachedItemsList.Add(item);
            OnDecorationItemAdded?.Invoke(item);
            OnDecorationsCollectionChanged?.Invoke();
        }
    }

    public void RemoveItem(IDecorationItem item) {
        if (AttachedItemsList.Contains(item)) {
            // The collider is detached before the item leaves the list, so removal event handlers
            // see it already gone.
            DetachPridictCollisionCollider(item);
            AttachedItemsList.Remove(item);
            OnDecorationItemRemoved?.Invoke(item);
            OnDecorationsCollectionChanged?.Invoke();
        }
    }

    public List<T> FindDecorationItems<T>() where T : IDecorationItem
    {
        var result = new List<T>();
        foreach (var item in AttachedItemsList) {
            if (item is T castedItem)
            {
                result.Add(castedItem);
            }
        }
        return result;
    }

    /// <summary>
    /// Each decoration's own hashtag dictionary is added to result through an Add overload that
    /// takes a dictionary.
    /// </summary>
    public Dictionary<string, float> GetHashtags(bool includeBinary)
    {
        var result = new Dictionary<string, float>();
        foreach (var decoration in AttachedItemsCollection) {
            result.Add(decoration.GetHashtags(includeBinary));
        }
        return result;
    }
    private Dictionary<IDecorationItem, MeshCollider> decorationPridictColliders = new Dictionary<IDecorationItem, MeshCollider>();

    /// <summary>
    /// The first registration wins; a later collider for the same decoration is ignored and left
    /// undestroyed.
    /// </summary>
    public void AddDecorationPredictCollisionCollider(IDecorationItem decoration, MeshCollider collider)
    {
        if (decorationPridictColliders.ContainsKey(decoration))
        {
            return;
        }
        decorationPridictColliders.Add(decoration, collider);
    }

    public void DetachPridictCollisionCollider(IDecorationItem decoration)
    {
        if (!decorationPridictColliders.ContainsKey(decoration))
        {
            return;
        }
        var collider = decorationPridictColliders[decoration];
        decorationPridictColliders.Remove(decoration);
        GameObject.Destroy(collider.gameObject);
    }
}
