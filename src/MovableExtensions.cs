/*
 * Extension methods that compute bounds for an IMovable. Each passes its LocalSpaceBounds to
 * LanleTix.Utils together with the transform's localToWorldMatrix, the transform's current
 * rotation, or a caller-given rotation.
 */
using UnityEngine;
using LanleTix;

public static class MovableExtensions
{
    public static Bounds WorldSpaceBounds(this IMovable movable)
    {
        return LanleTix.Utils.GetTransformedBounds(movable.LocalSpaceBounds, movable.gameObject.transform.localToWorldMatrix);
    }

    public static Bounds RotatedBounds(this IMovable movable)
    {
        return LanleTix.Utils.GetRotatedBounds(movable.LocalSpaceBounds, movable.gameObject.transform.rotation);
    }

    public static Bounds RotatedBoundsSpecificRotation(this IMovable movable, Quaternion rotation)
    {
        return LanleTix.Utils.GetRotatedBounds(movable.LocalSpaceBounds, rotation);
    }
}
