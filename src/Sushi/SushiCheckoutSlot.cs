/*
 * Checkout place for one customer: it tracks who occupies it, exposes the point a nav mesh agent
 * walks to and the point to face, and clears its spawn points on request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    public class SushiCheckoutSlot : MonoBehaviour
    {
        [SerializeField] private int uniqueId;
        [SerializeField] private Transform navMeshAgentTarget;
        [SerializeField] private List<SushiCheckoutSpawnPoint> slotSpawnPoints;

        private SushiCustomer occupyingCustomer;

        public int UniqueId => uniqueId;

        public bool IsOccupied => occupyingCustomer != null;

        public Transform NavMeshAgentTarget => navMeshAgentTarget;

        public IReadOnlyList<SushiCheckoutSpawnPoint> SlotSpawnPoints => slotSpawnPoints;

        /// <summary>
        /// Reads the first spawn point, so at least one must be assigned or this throws.
        /// </summary>
        public Transform LookAtTarget => slotSpawnPoints[0].transform;

        public void Clear()
        {
            foreach (SushiCheckoutSpawnPoint spawnPoint in slotSpawnPoints)
            {
                spawnPoint.Clear();
            }
        }

        /// <summary>
        /// Null customers are ignored. Setting true replaces any current occupant. Releasing clears
        /// the slot only when the same customer holds it, so a release from another customer leaves
        /// it occupied.
        /// </summary>
        public void SetOccupied(SushiCustomer customer, bool value)
        {
            if (customer == null)
            {
                return;
            }

            if (value)
            {
                occupyingCustomer = customer;
            }
            else if (customer == occupyingCustomer)
            {
                occupyingCustomer = null;
            }
        }
    }
}
