/*
 * Restarts a particle effect each time the referenced ObjectsContainer raises Inserted. The
 * subscription is made in Initialize (called from Start) and removed in Deinitialize (called from
 * OnDestroy).
 */
namespace ProductsTransformation {
    using UnityEngine;

    public class MagicalObjectsTransformationVisualController : MonoBehaviour {
        [Header("[ Settings ]")]
        [SerializeField] private float cauldronMixtureSurfaceRadius;
        [Header("[ References ]")]
        [SerializeField] private Transform cauldronMixtureSurfaceLevel;
        [SerializeField] private ObjectsContainer objectsContainer;
        [SerializeField] private ParticleSystem insertionEffectParticleSystem;
        
        public bool IsInitialized { get; private set; }

        private float CauldronMixtureSurfaceRadius => cauldronMixtureSurfaceRadius;
        private Transform CauldronMixtureSurfaceLevel => cauldronMixtureSurfaceLevel;
        private ObjectsContainer ObjectsContainer => objectsContainer;
        private ParticleSystem InsertionEffectParticleSystem => insertionEffectParticleSystem;
        
        /// <summary>
        /// The guard prevents a second subscription, which would fire the effect twice per
        /// insertion.
        /// </summary>
        public void Initialize() {
            if (IsInitialized) { return;}
            
            ObjectsContainer.Inserted += ObjectsContainerOnInserted;
            IsInitialized = true;
        }

        public void Deinitialize() {
            if (!IsInitialized) { return;}
            
            ObjectsContainer.Inserted -= ObjectsContainerOnInserted;
            IsInitialized = false;
        }

        protected virtual void Start() {
            Initialize();
        }

        protected virtual void OnDestroy() {
            Deinitialize();
        }

        /// <summary>
        /// Stopping first makes each insertion replay the effect from its beginning, even if it is
        /// still playing.
        /// </summary>
        private void ObjectsContainerOnInserted(MonoBehaviour monoBehaviour) {
            InsertionEffectParticleSystem.Stop();
            InsertionEffectParticleSystem.Play();
        }
    }
}
