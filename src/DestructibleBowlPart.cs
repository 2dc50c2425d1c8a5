/*
 * Bowl fragment whose Impact does more than remove the component: it stops its rigidbody, detaches
 * its FracturedChunk and the GameObject, then destroys the FracturedChunk.
 */
using LanleTix;
using UnityEngine;

public class DestructibleBowlPart : Destructible
{
    private FracturedChunk fc;

    private void Awake()
    {
        // Cached in Awake, so a FracturedChunk added later is not seen by the detach step in
        // Impact.
        fc = GetComponent<FracturedChunk>();
    }

    public override void Impact()
    {
        base.Impact();

        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
            rb.velocity = Vector3.zero;

        if (fc != null)
            fc.DetachFromObject(true);

        gameObject.Detach();

        Destroy(GetComponent<FracturedChunk>());
        Destroy(this);
    }
}
