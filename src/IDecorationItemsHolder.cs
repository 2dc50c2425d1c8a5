using System;
using System.Collections.Generic;
using UnityEngine;

// Token: 0x020008A1 RID: 2209
public interface IDecorationItemsHolder
{
    // Token: 0x17000544 RID: 1348
    // (get) Token: 0x06003E8E RID: 16014
    // (remove) Token: 0x06003E8F RID: 16015
    event Action OnDecorationsCollectionChanged;

    // Token: 0x17000545 RID: 1349
    // (get) Token: 0x06003E90 RID: 16016
    // (remove) Token: 0x06003E91 RID: 16017
    event Action<IDecorationItem> OnDecorationItemAdded;

    // Token: 0x17000546 RID: 1350
    // (get) Token: 0x06003E92 RID: 16018
    // (remove) Token: 0x06003E93 RID: 16019
    event Action<IDecorationItem> OnDecorationItemRemoved;

    // Token: 0x17000547 RID: 1351
    // (get) Token: 0x06003E95 RID: 16021
    List<IDecorationItem> AttachedItemsCollection { get; }

    // Token: 0x06003E99 RID: 16025
    void AddItem(IDecorationItem item);

    // Token: 0x06003E9A RID: 16026
    void RemoveItem(IDecorationItem item);

    // Token: 0x06003E9B RID: 16027
    List<T> FindDecorationItems<T>() where T : IDecorationItem;

    // Token: 0x06003EA4 RID: 16036
    void AddDecorationPredictCollisionCollider(IDecorationItem decoration,
        MeshCollider collider);

    // Token: 0x06003EA5 RID: 16037
    void DetachPridictCollisionCollider(IDecorationItem decoration);
}
