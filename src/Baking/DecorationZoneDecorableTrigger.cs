/*
 * Tracks which decorables are inside a trigger zone, counting each decorable's colliders so that
 * an object with several colliders enters once and exits only when its last collider leaves.
 * Entered and exited events fire only on those transitions. DecorablesInZone is rebuilt as a new
 * snapshot of the keys at each transition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    public class DecorationZoneDecorableTrigger : MonoBehaviour
    {
        public event Action<IDecorable> DecorableEntered;
        public event Action<IDecorable> DecorableExited;

        /// <summary>
        /// Maps each decorable to the colliders currently inside the zone; a key exists only while
        /// its list is non-empty.
        /// </summary>
        private Dictionary<IDecorable, List<Collider>> RecordedDecorables { get; set; } = new Dictionary<IDecorable, List<Collider>>();

        /// <summary>
        /// Stays null until the first decorable enters.
        /// </summary>
        public IReadOnlyList<IDecorable> DecorablesInZone { get; private set; }

        protected virtual void OnTriggerEnter(Collider collider)
        {
            IDecorable decorable = collider.GetComponentInParent<IDecorable>();
            if (decorable == null)
                return;

            if (!RecordedDecorables.ContainsKey(decorable))
            {
                RecordedDecorables.Add(decorable, new List<Collider>());
                // A new list is built, so a snapshot a caller already holds does not change.
                DecorablesInZone = new List<IDecorable>(RecordedDecorables.Keys);
                DecorableEntered?.Invoke(decorable);
            }

            RecordedDecorables[decorable].Add(collider);
        }

        protected virtual void OnTriggerExit(Collider collider)
        {
            IDecorable decorable = collider.GetComponentInParent<IDecorable>();
            if (decorable == null || !RecordedDecorables.ContainsKey(decorable))
                return;

            RecordedDecorables[decorable].Remove(collider);

            // Example: two colliders are inside; the first exit leaves a count of 1 with no event,
            // and the second removes the entry and raises DecorableExited.
            if (RecordedDecorables[decorable].Count < 1)
            {
                RecordedDecorables.Remove(decorable);
                DecorablesInZone = new List<IDecorable>(RecordedDecorables.Keys);
                DecorableExited?.Invoke(decorable);
            }
        }
    }
}
