/*
 * Forwards Unity's OnCollisionEnter calls on this object to one callback supplied by Initialize. A
 * later Initialize replaces that callback, and destruction drops it.
 */
namespace Shelter.Mutants
{
    using System;
    using UnityEngine;

    public class CollisionEventsForwarder : MonoBehaviour
    {
        private event Action<Collision> eventToInvoke;

        public void Initialize(Action<Collision> eventToInvoke)
        {
            this.eventToInvoke = eventToInvoke;
        }

        protected virtual void OnCollisionEnter(Collision other)
        {
            this.eventToInvoke?.Invoke(other);
        }

        protected virtual void OnDestroy()
        {
            this.eventToInvoke = null;
        }
    }
}
