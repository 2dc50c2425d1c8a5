/*
 * Static helpers that attach decoration items to cakes or other movables. They find a cake by
 * global ID, parent the item, and freeze its rigidbody. They also duplicate its solid colliders as
 * separate objects on a prediction layer that ignore collisions with the host. Each copy is
 * registered in the item's ColliderCopies list, which the item uses to destroy them on detach.
 * Global IDs of 0 and int.MinValue both mean no target.
 */
using System;
using System.Collections.Generic;
using Baking;
using UnityEngine;

public static class DecorationItemsHelper
{
    /// <summary>
    /// Name of the layer given to every collider copy.
    /// </summary>
    private static readonly string ColliderCloneLayer = "PredictCollision";

    public static Cake FindAttachedCake(int CakeGlobalID)
    {
      // Both 0 and int.MinValue mean no cake, so no lookup is done.
      if (CakeGlobalID == int.MinValue || CakeGlobalID == 0)
        return null;
      // A missing container falls back to an empty list, so the result is null rather than an
      // exception.
      List<Cake> objects = Game.KitchenServices?.ObjectContainer?.GetObjects<Cake>(false);
      if (objects == null)
        objects = new List<Cake>();
      return objects.Find(cake => cake.GlobalId == CakeGlobalID);
    }

    private static bool CanAttachToObject(int CakeGlobalID)
    {
      if (CakeGlobalID == 0 || CakeGlobalID == int.MinValue)
        return false;
      return true;
    }

    /// <summary>
    /// Returns true only when a cake with the ID is found and the item is placed on it. The
    /// rigidbody is frozen whenever the ID is valid, even if no cake was found.
    /// </summary>
    public static bool TryAttachToCake(IDecorationItem decorationItem, int CakeGlobalID)
    {
      if (!DecorationItemsHelper.CanAttachToObject(CakeGlobalID))
        return false;
      bool attached = false;
      Cake cake = DecorationItemsHelper.FindAttachedCake(CakeGlobalID);
      if (cake != null)
      {
        // Placement is handed to DecorationSetPlaceStrategy at the item's current world position.
        DecorationSetPlaceStrategy.SetPlace(decorationItem.gameObject, cake, decorationItem.gameObject.transform.position);
        attached = true;
      }
      Rigidbody rigidbody = decorationItem.gameObject.GetComponentInChildren<Rigidbody>();
      if (rigidbody != null)
      {
        rigidbody.useGravity = false;
        rigidbody.isKinematic = true;
      }
      return attached;
    }

    public static void AttachToIMovableAtPosition(
      this IDecorationItem decorationItem,
      IMovable movable,
      Vector3 position,
      int layerToSet = 9,
      bool copyColliders = true,
      Transform transformToAttachTo = null)
    {
      if (decorationItem == null || movable == null)
        return;
      MovableBackup component = decorationItem.gameObject.GetComponent<MovableBackup>();
      if (component != null)
        component.SetLayer(layerToSet, new int[0], true);
      decorationItem.gameObject.transform.position = position;
      // The ID is stored before colliders are copied; CopyAllDecorationCollidersToIMovable stores
      // the same value again.
      decorationItem.AttachedMovableGlobalID = movable.GlobalId;
      // An explicit transform overrides the movable as parent, and the same transform is passed on
      // as the parent for the collider copies.
      if (transformToAttachTo != null)
        decorationItem.gameObject.transform.SetParent(transformToAttachTo);
      else
        decorationItem.gameObject.transform.SetParent(movable.gameObject.transform);
      if (copyColliders)
        decorationItem.CopyAllDecorationCollidersToIMovable(movable, transformToAttachTo);
      Rigidbody rigidbody = decorationItem.gameObject.GetComponentInChildren<Rigidbody>();
      // Without a rigidbody, the item keeps its current physics state. Otherwise gravity is turned
      // off and it becomes kinematic so it follows its parent.
      if (!(rigidbody != null))
        return;
      rigidbody.useGravity = false;
      rigidbody.isKinematic = true;
    }

    public static void CopyAllDecorationCollidersToIMovable(
      this IDecorationItem decorationItem,
      IMovable movable,
      Transform customParent = null)
    {
      Collider[] colliders = decorationItem.gameObject.GetComponentsInChildren<Collider>();
      if (decorationItem == null)
      {
        Debug.LogError("Destination object doesn't have attached MovableBackup");
      }
      else
      {
        decorationItem.AttachedMovableGlobalID = movable.GlobalId;
        List<Collider> colliderList = new List<Collider>();
        foreach (Component component in colliders)
        {
          // Trigger colliders are skipped; only solid ones get copies.
          if (component != null && !((Collider) component).isTrigger)
            colliderList.Add(DecorationItemsHelper.CreateColliderCopy((Collider) component, decorationItem, customParent));
        }
        // Every collider under the item is set to ignore every collider under the movable, so the
        // attached item does not push against its host.
        DecorationItemsHelper.SetIgnoreCollision(decorationItem.gameObject, movable.gameObject, true);
      }
    }

    private static Collider CreateColliderCopy(
      Collider collider,
      IDecorationItem baseItem,
      Transform parent)
    {
      // The new object starts unparented with the source's world position and rotation. Its local
      // scale is set to the source's world scale, which is its world scale while unparented.
      Collider target = DecorationItemsHelper.InsertColliderCopy(new GameObject(collider.name + "_DecorationColliderCopy")
      {
        transform = {
          position = collider.transform.position,
          rotation = collider.transform.rotation,
          localScale = collider.transform.lossyScale
        }
      }, collider);
      // The copy gets a MovableBackup attached to the given parent, with the prediction layer both
      // stored as its backup layer and set directly.
      MovableBackup movableBackup = target.gameObject.AddComponent<MovableBackup>();
      movableBackup.Attach(parent);
      movableBackup.LayerBackup = LayerMask.NameToLayer(DecorationItemsHelper.ColliderCloneLayer);
      target.gameObject.layer = LayerMask.NameToLayer(DecorationItemsHelper.ColliderCloneLayer);
      target.gameObject.AddComponent<DecorationItemColliderInstance>();
      // Registering the copy on the item lets ClearCollidersFromCake find and destroy it later.
      baseItem.ColliderCopies.Add(target);
      return target;
    }

    /// <summary>
    /// Calls Physics.IgnoreCollision for every pair, so 3 colliders against 4 gives 12 calls.
    /// </summary>
    public static void SetIgnoreCollision(GameObject gb1, GameObject gb2, bool value)
    {
      Collider[] componentsInChildren1 = gb1.GetComponentsInChildren<Collider>();
      Collider[] componentsInChildren2 = gb2.GetComponentsInChildren<Collider>();
      for (int index1 = 0; index1 < componentsInChildren1.Length; ++index1)
      {
        for (int index2 = 0; index2 < componentsInChildren2.Length; ++index2)
          Physics.IgnoreCollision(componentsInChildren1[index1], componentsInChildren2[index2], value);
      }
    }

    /// <summary>
    /// Copies shape settings for sphere, capsule, box and mesh colliders, tested in that order. Any
    /// other collider type adds nothing and returns null.
    /// </summary>
    public static Collider InsertColliderCopy(GameObject target, Collider sourceCollider)
    {
      SphereCollider sphereCollider;
      if ((sphereCollider = sourceCollider as SphereCollider) != null)
      {
        SphereCollider component = target.AddComponent<SphereCollider>();
        component.center = sphereCollider.center;
        component.radius = sphereCollider.radius;
        component.isTrigger = sphereCollider.isTrigger;
        return component;
      }
      CapsuleCollider capsuleCollider;
      if ((capsuleCollider = sourceCollider as CapsuleCollider) != null)
      {
        CapsuleCollider component = target.AddComponent<CapsuleCollider>();
        component.center = capsuleCollider.center;
        component.radius = capsuleCollider.radius;
        component.height = capsuleCollider.height;
        component.direction = capsuleCollider.direction;
        component.isTrigger = capsuleCollider.isTrigger;
        return component;
      }
      BoxCollider boxCollider;
      if ((boxCollider = sourceCollider as BoxCollider) != null)
      {
        BoxCollider component = target.AddComponent<BoxCollider>();
        component.center = boxCollider.center;
        component.size = boxCollider.size;
        component.isTrigger = boxCollider.isTrigger;
        return component;
      }
      MeshCollider meshCollider;
      if ((meshCollider = sourceCollider as MeshCollider) == null)
        return null;
      MeshCollider meshColliderCopy = target.AddComponent<MeshCollider>();
      // The mesh is shared with the source rather than duplicated, along with its convex and
      // cooking settings.
      meshColliderCopy.sharedMesh = meshCollider.sharedMesh;
      meshColliderCopy.convex = meshCollider.convex;
      meshColliderCopy.cookingOptions = meshCollider.cookingOptions;
      meshColliderCopy.isTrigger = meshCollider.isTrigger;
      return meshColliderCopy;
    }
}
