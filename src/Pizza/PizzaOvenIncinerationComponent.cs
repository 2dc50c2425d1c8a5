/*
 * Destroys stray movables inside the oven's trash trigger. The colliders on the trigger object
 * mark the volume. GetBlockingMovables runs an overlap check per collider and collects each parent
 * IMovable that is not ignored. StartIncinerationProcess runs a timed coroutine: the sound and
 * Incinerated at the start, destruction at half time, and completion at the end.
 * IncinerationInProgress stops a second run from starting while one is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Pizza
{
    public class PizzaOvenIncinerationComponent : MonoBehaviour
    {
        [SerializeField] private float incinerationHeat = 200f;
        [SerializeField] private float incinerationTime = 2f;
        [SerializeField] private string incinerationSound = "";
        [SerializeField] private PizzaOvenTrigger trashTrigger;
        
        public event Action Incinerated; 
        
        public bool IncinerationInProgress { get; private set; } = false;

        public float IncinerationHeat => incinerationHeat;
        
        private List<Collider> incinerationColliders = new List<Collider>();
        
        public PizzaOvenTrigger TrashTrigger => trashTrigger;

        /// <summary>
        /// This reads the trigger's own running count. Destruction instead uses fresh overlap
        /// queries from GetBlockingMovables.
        /// </summary>
        public bool IncinerationIsNeeded => trashTrigger.CountOfObjectsInTrigger > 0;
        
        /// <summary>
        /// This is false when trashTrigger is unassigned or has no colliders, and then both entry
        /// points return without doing anything.
        /// </summary>
        private bool CanIncinerate => incinerationColliders.Count > 0;
        
        private void Awake()
        {
            if (trashTrigger != null)
            {
                // Only colliders on the trigger's own GameObject are used, not colliders on its
                // children.
                incinerationColliders = trashTrigger.GetComponents<Collider>().ToList();
            }
        }
        
        public void IncinerateMovablesImmediately(List<IMovable> toIgnore)
        {
            if(!CanIncinerate || IncinerationInProgress)
                return;
            PerformMovablesIncineration(toIgnore);
        }

        public List<IMovable> GetBlockingMovables(List<IMovable> toIgnore)
        {
            var toIncinerate = new List<IMovable>();
            
            foreach (var incinerationCollider in incinerationColliders)
            {
                if (CollisionCheckHelpers.CheckCollision(incinerationCollider, new []{typeof(IMovable)}, null, null, out var typesWithObjects))
                {
                    foreach (var typeWithObjects in typesWithObjects)
                    {
                        var type = typeWithObjects.Key;
                        var objects = typeWithObjects.Value;
                        foreach (var objectT in objects)
                        {
                            IMovable movable = objectT.GetComponentInParent<IMovable>();
                            // The check against toIncinerate keeps an object that overlaps several
                            // colliders, or has several colliders, to a single entry.
                            if (!toIgnore.Contains(movable) && !toIncinerate.Contains(movable))
                            {
                                toIncinerate.Add(movable);
                            }
                        }
                    }
                }
            }

            return toIncinerate;
        }

        
        /// <summary>
        /// If any movable was found, the trigger reset is scheduled.
        /// </summary>
        private void PerformMovablesIncineration(List<IMovable> toIgnore)
        {
            bool destroyed = false;
            
            foreach (var incinerationCollider in incinerationColliders)
            {
                var toDestroy = GetBlockingMovables(toIgnore);
                if (toDestroy.Count > 0)
                {
                    for (int i = toDestroy.Count - 1; i >= 0; i--)
                    {
                        Destroy(toDestroy[i].gameObject);
                    }

                    destroyed = true;
                }
            }

            if (destroyed)
            {
                // Unity's Destroy takes effect at the end of the frame. Waiting one frame lets the
                // trigger rebuild its count after the objects are gone.
                StartCoroutine(TriggerResetCoroutine());
            }
        }

        private IEnumerator TriggerResetCoroutine()
        {
            yield return null;
            trashTrigger.ResetTrigger();
        }

        public void StartIncinerationProcess(List<IMovable> toIgnore, Action onComplete = null, Action onIncinerationInProgress = null)
        {
            if(!CanIncinerate || IncinerationInProgress)
                return;
            StartCoroutine(IncinerationCoroutine(toIgnore, onComplete, onIncinerationInProgress));
        }
        
        private IEnumerator IncinerationCoroutine(List<IMovable> toIgnore, Action onComplete = null, Action onIncinerationInProgress = null)
        {
            // The flag is set first, so calls made during the waits return early.
            IncinerationInProgress = true;

            if (!string.IsNullOrEmpty(incinerationSound))
            {
                MasterAudio.PlaySound3DAtTransformAndForget(incinerationSound, transform);
            }
            Incinerated?.Invoke();
            
            // With incinerationTime = 2, destruction and onIncinerationInProgress happen at 1 s,
            // and IncinerationInProgress clears and onComplete runs at 2 s.
            yield return new WaitForSeconds(incinerationTime / 2);
            PerformMovablesIncineration(toIgnore);
            onIncinerationInProgress?.Invoke();
            yield return new WaitForSeconds(incinerationTime / 2);

            IncinerationInProgress = false;
            onComplete?.Invoke();
        }
    }
}
