/*
 * Tests whether a sphere or box collider's current world-space volume overlaps other non-trigger
 * colliders on any layer, and reports which of the requested component types sit on or above each
 * hit. Each public CheckCollision overload builds an overlap shape from the collider's transform
 * and runs the physics query. It then passes the hits to HanldeCollisionsCheck, which drops
 * ignored colliders and groups the owning GameObjects by type. The result is true whenever that
 * grouping has at least one entry. CopyPredictColliderToTarget is separate: it builds a child
 * GameObject that carries the MeshCollider returned by GetCopyOf.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public static class CollisionCheckHelpers
{
    /// <summary>
    /// Builds the type-to-GameObjects map. A hit is skipped when it is in collidersToIgnore or
    /// passes the HasParent test against ignoreCollidersUnderThisParent. Otherwise each requested
    /// type is looked up with GetComponentInParent, so a component on the hit object or on any
    /// ancestor counts. Keys exist only for types that matched at least once. Entries are not
    /// deduplicated: two hit colliders of one object put its GameObject twice under the same type,
    /// and one hit matching two types appears under both.
    /// </summary>
    private static Dictionary<Type, List<GameObject>> HanldeCollisionsCheck(Collider[] collisions, Type[] types, List<Collider> collidersToIgnore, Transform ignoreCollidersUnderThisParent)
    {
        var blockingObjects = new Dictionary<Type, List<GameObject>>();

        foreach (var collision in collisions)
        {
            // Either filter may be null to turn it off.
            if (collidersToIgnore != null && collidersToIgnore.Contains(collision))
                continue;

            if (ignoreCollidersUnderThisParent != null && collision.transform.HasParent(ignoreCollidersUnderThisParent))
                continue;

            foreach (var type in types)
            {
                var comp = collision.GetComponentInParent(type);

                if (comp != null)
                {
                    if (!blockingObjects.ContainsKey(type))
                        blockingObjects.Add(type, new List<GameObject>());

                    blockingObjects[type].Add(comp.gameObject);
                }
            }
        }

        return blockingObjects;
    }

    /// <summary>
    /// Chooses the overload by the collider's runtime type. Any other collider kind, or a null
    /// collider, yields false with an empty map and runs no physics query.
    /// </summary>
    public static bool CheckCollision(Collider collider, Type[] types, List<Collider> collidersToIgnore, Transform ignoreCollidersUnderThisParent, out Dictionary<Type, List<GameObject>> blockingObjects)
    {
        blockingObjects = new Dictionary<Type, List<GameObject>>();

        if (collider is SphereCollider)
            return CheckCollision(collider as SphereCollider, types, collidersToIgnore, ignoreCollidersUnderThisParent, out blockingObjects);
        else if (collider is BoxCollider)
            return CheckCollision(collider as BoxCollider, types, collidersToIgnore, ignoreCollidersUnderThisParent, out blockingObjects);

        return false;
    }

    public static bool CheckCollision(SphereCollider collider, Type[] types, List<Collider> collidersToIgnore, Transform ignoreCollidersUnderThisParent, out Dictionary<Type, List<GameObject>> blockingObjects)
    {
        blockingObjects = new Dictionary<Type, List<GameObject>>();

        // ~0 queries every layer and QueryTriggerInteraction.Ignore leaves triggers out, so the
        // checked collider itself, when enabled and not a trigger, comes back as a hit unless the
        // two ignore filters exclude it.
        var collisions = Physics.OverlapSphere(GetOverlapWorldPosition(collider), collider.radius, ~0, QueryTriggerInteraction.Ignore);
        blockingObjects = HanldeCollisionsCheck(collisions, types, collidersToIgnore, ignoreCollidersUnderThisParent);

        return blockingObjects.Count > 0;
    }

    public static bool CheckCollision(BoxCollider collider, Type[] types, List<Collider> collidersToIgnore, Transform ignoreCollidersUnderThisParent, out Dictionary<Type, List<GameObject>> blockingObjects)
    {
        blockingObjects = new Dictionary<Type, List<GameObject>>();

        var position = GetOverlapWorldPosition(collider);
        // OverlapBox takes half extents, so the world-space size of each local axis is halved
        // here.
        var halfExtents = GetOverlapBoxWorldSize(collider) * 0.5f;
        var rotation = GetOverlapWorldRotation(collider);

        var collisions = Physics.OverlapBox(position, halfExtents, rotation, ~0, QueryTriggerInteraction.Ignore);
        blockingObjects = HanldeCollisionsCheck(collisions, types, collidersToIgnore, ignoreCollidersUnderThisParent);

        return blockingObjects.Count > 0;
    }

    #region Collider size and rotation bug workaroud

    /// <summary>
    /// Bug #WI-17356:[PC] The rotated Movable with activated collision view doesn't check potential blockings on dump or rotating 
    /// </summary>

    private static Vector3 GetOverlapWorldPosition(SphereCollider collider)
    { 
        // TransformPoint applies position, rotation and scale, so an offset center moves with the
        // object's scale.
        return collider.transform.TransformPoint(collider.center);
    }

    private static Vector3 GetOverlapWorldPosition(BoxCollider collider)
    {
        return collider.transform.TransformPoint(collider.center);
    }

    /// <summary>
    /// Pushes each local axis, scaled by the matching size component, through TransformVector,
    /// which applies rotation and the full inherited scale, then keeps only its length. With size
    /// (1, 2, 1) and a uniform world scale of 2 this gives (2, 4, 2), however the object is
    /// rotated, since rotation leaves the lengths unchanged.
    /// </summary>
    private static Vector3 GetOverlapBoxWorldSize(BoxCollider collider)
    {
        var x = collider.transform.TransformVector(Vector3.Scale(collider.size, Vector3.right));
        var y = collider.transform.TransformVector(Vector3.Scale(collider.size, Vector3.up));
        var z = collider.transform.TransformVector(Vector3.Scale(collider.size, Vector3.forward));

        return new Vector3(x.magnitude, y.magnitude, z.magnitude);
    }

    /// <summary>
    /// The world rotation of the collider's own transform orients the box and pairs with the
    /// per-axis lengths from GetOverlapBoxWorldSize.
    /// </summary>
    private static Quaternion GetOverlapWorldRotation(Collider collider)
    {
        return collider.transform.rotation;
    }

    #endregion

    /// <summary>
    /// Bug #WIMPBUG-21457 Constant radial glow animation of the product that is covered by another product.
    /// temp fix, cuz we don't copy every component from mesh collider we need just small part of it
    /// </summary>
    public static MeshCollider CopyPredictColliderToTarget(Transform from, Transform to, MeshCollider targetCollider, Vector3 colliderLocalPosition, Vector3 colliderLocalRotation = default)
    {
        // SetParent keeps the world pose by default. Setting localScale to one while under from,
        // then moving the object under to, leaves it with from's world scale; with from null it
        // keeps a world scale of one. Rotation and position are set after the move, so both are
        // local to to.
        GameObject newObj = new GameObject("AdditionalPredictionCollider");
        if (from != null)
        {
            newObj.transform.SetParent(from);
        }
        newObj.transform.localScale = Vector3.one;
        newObj.transform.SetParent(to);
        newObj.transform.localEulerAngles = colliderLocalRotation;
        newObj.layer = 26;

        // The MeshCollider returned by GetCopyOf on the new component is the one positioned,
        // enabled and returned below.
        MeshCollider meshCollider = newObj.AddComponent<MeshCollider>().GetCopyOf(targetCollider);
        newObj.transform.localPosition = colliderLocalPosition;
        meshCollider.enabled = true;

        return meshCollider;
    }
}
