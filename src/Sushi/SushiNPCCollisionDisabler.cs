/*
 * Shrinks the navigation agent radius of customers while they are inside this trigger, so they
 * keep less distance to other agents there. On exit it restores each customer's own default
 * radius. Customers are found only through the collider's direct parent transform.
 */
using UnityEngine;

namespace Sushi
{
    public class SushiNPCCollisionDisabler : MonoBehaviour
    {
        [SerializeField]
        private float reducedAgentRadius = 0.01f;

        private void OnTriggerEnter(Collider other)
        {
            if (TryGetCustomer(other, out SushiCustomer customer))
            {
                customer.NavAgent.radius = reducedAgentRadius;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (TryGetCustomer(other, out SushiCustomer customer))
            {
                customer.NavAgent.radius = customer.DefaultAgentRadius;
            }
        }

        private bool TryGetCustomer(Collider collider, out SushiCustomer customer)
        {
            var parentTf = collider.transform.parent;
            if (parentTf != null)
            {
                // A collider with no parent, or whose parent has no SushiCustomer, is ignored.
                return parentTf.TryGetComponent(out customer);
            }
            customer = null;
            return false;
        }
    }
}
