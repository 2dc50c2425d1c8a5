/*
 * Physics raycast helpers that report the first useful hit along a ray, cast either from the main
 * camera through a screen point or from a world position. The generic variants resolve the hit
 * collider to a component of type T through LookForObject, and can reject objects through a
 * discard callback. By default they look only at the nearest hit, while keepLooking makes them
 * walk every hit in distance order until one resolves. Triggers are hit unless ignoreTriggers is
 * set.
 */
using UnityEngine;

public static class RaycastHelpers
{
    public static bool TryHitLayerFromScreenPosition(Vector3 screenPosition, float distance, int layermask,
        out GameObject objectHit, out Vector3 hitPosition, bool ignoreTriggers = false)
    {
        objectHit = null;
        hitPosition = Vector3.zero;
        // Only the nearest collider is reported; objectHit stays null and the method returns false
        // when nothing on layermask lies within distance.
        if (Physics.Raycast(
                Camera.main.ScreenPointToRay(screenPosition), 
                out var hit, 
                distance, 
                layermask, 
                ignoreTriggers ? QueryTriggerInteraction.Ignore : QueryTriggerInteraction.Collide))
        {
            hitPosition = hit.point;
           
            objectHit = hit.collider.gameObject;
        }
        
        return objectHit != null;
    }
    
    public static bool TryHitFromScreenPosition<T>(
        Vector3 screenPosition, 
        float distance, 
        int layermask, 
        System.Func<GameObject, bool> hitDiscardMethod, 
        out T objectHit, 
        out Vector3 hitPosition,
        bool ignoreTriggers = false,
        bool searchByMovableBackup = true,
        bool keepLooking = false) where T : Object
    {
        objectHit = null;
        hitPosition = Vector3.zero;
        if (keepLooking)
        {
            return TryHitAlongRay(Camera.main.ScreenPointToRay(screenPosition), distance, layermask, hitDiscardMethod,
                out objectHit, out hitPosition, ignoreTriggers, searchByMovableBackup);
        }
        // Nearest hit only: if it is discarded or has no T, the method returns false even though
        // hitPosition already holds that hit's point.
        if (Physics.Raycast(
                Camera.main.ScreenPointToRay(screenPosition), 
                out RaycastHit hit, 
                distance, 
                layermask, 
                ignoreTriggers ? QueryTriggerInteraction.Ignore : QueryTriggerInteraction.Collide))
        {
            hitPosition = hit.point;
           
            var hittedGameobject = hit.collider.gameObject;

            objectHit = LookForObject<T>(hittedGameobject, hitDiscardMethod, ignoreTriggers, searchByMovableBackup);
        }
        
        return objectHit != null;
    }

    public static bool TryHitFromPosition<T>(
        Vector3 position,
        Vector3 direction, 
        float distance, 
        int layermask, 
        System.Func<GameObject, bool> hitDiscardMethod, 
        out T objectHit, 
        out Vector3 hitPosition,
        bool ignoreTriggers = false,
        bool searchByMovableBackup = true,
        bool keepLooking = false) where T : Object
    {
        objectHit = null;
        hitPosition = Vector3.zero;
        if (keepLooking)
        {
            return TryHitAlongRay(new Ray(position, direction), distance, layermask, hitDiscardMethod,
                out objectHit, out hitPosition, ignoreTriggers, searchByMovableBackup);
        }
        
        // Same single-hit rule as the screen-space variant, with the ray built from position and
        // direction.
        if (Physics.Raycast(
                position,
                direction,
                out RaycastHit hit, 
                distance, 
                layermask, 
                ignoreTriggers ? QueryTriggerInteraction.Ignore : QueryTriggerInteraction.Collide))
        {
            hitPosition = hit.point;
           
            var hittedGameobject = hit.collider.gameObject;
            
            objectHit = LookForObject<T>(hittedGameobject, hitDiscardMethod, ignoreTriggers, searchByMovableBackup);
        }
        
        return objectHit != null;
    }

    /// <summary>
    /// Keeps looking past hits that are discarded or hold no T, nearest first, until one matches.
    /// </summary>
    private static bool TryHitAlongRay<T>(Ray ray, float distance, int layermask,
        System.Func<GameObject, bool> hitDiscardMethod, out T objectHit, out Vector3 hitPosition,
        bool ignoreTriggers, bool searchByMovableBackup) where T : Object
    {
        objectHit = null;
        hitPosition = Vector3.zero;
        // RaycastAll returns hits in no set order, so they are sorted by distance; for example,
        // hits at 3.0 and 1.2 are tried 1.2 first.
        RaycastHit[] hits = Physics.RaycastAll(ray, distance, layermask,
            ignoreTriggers ? QueryTriggerInteraction.Ignore : QueryTriggerInteraction.Collide);
        System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit hit in hits)
        {
            objectHit = LookForObject<T>(hit.collider.gameObject, hitDiscardMethod, ignoreTriggers, searchByMovableBackup);
            if (objectHit != null)
            {
                // hitPosition is filled only for the matching hit; when nothing matches it stays
                // zero.
                hitPosition = hit.point;
                return true;
            }
        }
        return false;
    }

    private static T LookForObject<T>(GameObject hitedGameobject, 
        System.Func<GameObject, bool> hitDiscardMethod,
        bool ignoreTriggers = false, 
        bool searchByMovableBackup = true) where T : Object
    {
        // The discard callback is checked first, so a rejected object is skipped before any
        // component lookup.
        if (hitDiscardMethod != null && hitDiscardMethod(hitedGameobject))
        {
            return null;
        }
        
        if (searchByMovableBackup)
        {
            // With searchByMovableBackup the lookup is left entirely to
            // MovableBackup.TryGetComponent, and the fallbacks below are skipped.
            return MovableBackup.TryGetComponent<T>(hitedGameobject, true);
        }
        
        // The fallback order is the hit object, then its parents, then its children; a collider on
        // a child of the T's object is found by the parent search.
        var objectHit = hitedGameobject.GetComponent<T>();
        if (objectHit == null)
        {
            objectHit = hitedGameobject.GetComponentInParent<T>();
        }
        
        if (objectHit == null)
        {
            objectHit = hitedGameobject.GetComponentInChildren<T>();
        }

        return objectHit;
    }
}
