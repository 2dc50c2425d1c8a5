/*
 * When a collider whose parents hold a BoxOfStuff enters this trigger, tells the spawner, then
 * destroys that BoxOfStuff component.
 */
using UnityEngine;

public class BoxOfStuffDestroyer : MonoBehaviour
{

    private void OnTriggerEnter(Collider coll)
    {
        var box = coll.GetComponentInParent<BoxOfStuff>();
        if (box != null)
        {
            LanleTix.TemporalSingleton<BoxOfStuffSpawner>.Me.BoxDestroyed(box);
            Destroy(box);
        }
    }


}
