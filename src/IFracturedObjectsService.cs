/*
 * Kitchen service tracking fractured objects: set one under a parent, with strength defaulting to
 * 12, add others, count them, or destroy them all.
 */
using Initialization;
using UnityEngine;

public interface IFracturedObjectsService : IKitchenService,
    IInitializable
{
    void SetFracturedObject(GameObject fracturedObject,
        GameObject parentObject,
        float strength = 12f);

    void AddFracturedObject(GameObject fracturedObject);

    void DestroyAllFracturedObject();

    int FracturedObjectsCount { get; }
}
