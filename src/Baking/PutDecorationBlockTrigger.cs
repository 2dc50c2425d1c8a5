/*
 * While a cake is inside this trigger, adding decorations to it is blocked: entering sets the
 * cake's flag and leaving clears it. The cake is looked up on the collider's parents first, then
 * on its children.
 */
using UnityEngine;

namespace Baking
{
    public class PutDecorationBlockTrigger : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            var cake = other.GetComponentInParent<Cake>();
            if(cake == null)
                cake = other.GetComponentInChildren<Cake>();

            if(cake != null)
                cake.AddingDecorationIsBlocked = true;
        }

        private void OnTriggerExit(Collider other)
        {
            var cake = other.GetComponentInParent<Cake>();
            if(cake == null)
                cake = other.GetComponentInChildren<Cake>();

            // Any single exiting collider clears the flag, even if other colliders of the same
            // cake are still inside.
            if(cake != null)
                cake.AddingDecorationIsBlocked = false;
        }
    }
}
