/*
 * Restricts a decal's box projection to a single receiver. On start it subscribes to the box
 * projector's candidate event. Each time that event fires, it removes every collider whose game
 * object is not ExclusiveReceiver from the list it is handed, editing that list in place. If the
 * projector is not a BoxProjector, nothing is filtered.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using ch.sycoforge.Decal.Projectors;
using ch.sycoforge.Decal;
using Projector = ch.sycoforge.Decal.Projectors.Projector;

[RequireComponent(typeof(EasyDecal))]
public class CandidateFilter : MonoBehaviour
{
    public GameObject ExclusiveReceiver;

    private EasyDecal decal;

    void Start()
    {
        decal = GetComponent<EasyDecal>();
        Projector projector = decal.Projector;

        if (projector != null && projector is BoxProjector)
        {
            BoxProjector bp = (projector as BoxProjector);
            bp.OnCandidatesProcessed += new CandidateProcessHandler(bp_OnCandidatesProcessed);
        }
    }

    void bp_OnCandidatesProcessed(List<Collider> colliders)
    {
        List<Collider> affectedColliders = new List<Collider>();

        foreach (Collider coll in colliders)
        {
            if (!coll.gameObject.Equals(ExclusiveReceiver))
                affectedColliders.Add(coll);
        }

        // Removal happens in a second pass because removing from colliders while the first foreach
        // enumerates it would invalidate that enumerator.
        foreach (Collider col in affectedColliders)
        {
            colliders.Remove(col);
        }
    }
}
