/*
 * Decoration item that can attach to a movable tracked by global ID. It exposes collider copies,
 * hashtag weights, its collision prediction controller and attach-point settings such as upward
 * offset or pivot use.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IDecorationItem
{
    List<Collider> ColliderCopies { get; }

    Dictionary<string, float> GetHashtags(bool incluldeBinary);

    int AttachedMovableGlobalID { get; set; }

    bool IsAttachedToMovable { get; }

    GameObject gameObject { get; }

    float AttachPointUpwardOffset { get; }

    bool UsePivotAsAttachPoint { get; }

    CollisionPredictionController collisionPredictionController { get; }
}
