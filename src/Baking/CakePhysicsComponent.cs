/*
 * Keeps the physics of a stack of cakes on its bottom cake. When a cake is stacked, the bottom
 * cake's component clones that cake's colliders (its own plus its decorations' collider copies)
 * under itself and takes over any clones that cake already held. It also reparents the physics
 * objects and makes the stacked cake's rigidbody kinematic with its colliders off. Popping
 * reverses this: the clones are destroyed, the popped cake is reactivated, and the clones of cakes
 * still resting on it are handed to it. Stack and pop events from the stacking component drive all
 * of this, and volume changes rescale the configured transforms.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    public class CakePhysicsComponent : CakeComponent
    {
        /// <summary>
        /// Lower bound for the y local scale set in UpdateTransformsToFitCakeVolume, so a very
        /// short cake still keeps some visible height.
        /// </summary>
        [SerializeField] private float minHeightScale = 0.08f;

        [SerializeField] private bool notScalable;
        /// <summary>
        /// Converts the cake's centimeter height to a y local scale; for example, 0.05 with a 4 cm
        /// cake gives 0.2.
        /// </summary>
        [SerializeField] private float heightCentimeterToUnityUnitsMultiplier;
        [SerializeField] private Rigidbody physicsRigidbody;
        [SerializeField] private List<Collider> physicsColliders = new List<Collider>();
        [SerializeField] private List<Transform> transformsToFitCakeVolume = new List<Transform>();
        /// <summary>
        /// Each entry pairs a physics object with the parent it returns to when this cake is
        /// popped; GetCakeByCollider also searches these objects' hierarchies.
        /// </summary>
        [SerializeField] private List<PhysicsObjectHierarchyData> physicsObjectHierarchyDataCollection = new List<PhysicsObjectHierarchyData>();
        
        /// <summary>
        /// Collider clones held by this cake, keyed by the physics component of the cake they were
        /// cloned from. Integration forwards down to the stack bottom, so only the bottom fills
        /// this; an integrated cake's own entries are moved to the bottom and cleared.
        /// </summary>
        private Dictionary<CakePhysicsComponent, List<Collider>> IntegratedCakePhysicsColliders { get; set; } = new Dictionary<CakePhysicsComponent, List<Collider>>();
        
        public bool NotScalable => notScalable;
        public float HeightCentimeterToUnityUnitsMultiplier => heightCentimeterToUnityUnitsMultiplier;
        private Rigidbody PhysicsRigidbody => physicsRigidbody;
        
        /// <summary>
        /// Built anew on every read, so decorations attached after initialization are included
        /// whenever colliders are toggled or cloned.
        /// </summary>
        private List<Collider> PhysicsColliders
        {
            get
            {
                List<Collider> list = new List<Collider>();
                list.AddRange(physicsColliders);

                foreach (IDecorationItem decorationItem in OwnerCake.DecorationComponent.Decorations
                    .AttachedItemsCollection)
                {
                    list.AddRange(decorationItem.ColliderCopies);
                }
                return list;
            }
        }
        private List<Transform> TransformsToFitCakeVolume => transformsToFitCakeVolume;
        /// <summary>
        /// Set by DeactivatePhysics and cleared by ActivatePhysics; while it is true,
        /// SetIsKinematic cannot make the rigidbody dynamic.
        /// </summary>
        private bool IsPhysicsDisabled { get; set; }
        
        [System.Serializable]
        private class PhysicsObjectHierarchyData
        {
            [SerializeField] private MovableBackup physicsObject;
            [SerializeField] private MovableBackup originalParent;
            
            public MovableBackup PhysicsObject => physicsObject;
            public MovableBackup OriginalParent => originalParent;

            public PhysicsObjectHierarchyData()
            {
            }

            public PhysicsObjectHierarchyData(MovableBackup physicsObject, MovableBackup originalParent)
            {
                this.physicsObject = physicsObject;
                this.originalParent = originalParent;
            }
        }

        public override void Initialize(Cake cake)
        {
            base.Initialize(cake);

            if (OwnerCake != null)
            {
                OwnerCake.MillilitersVolumeChanged += HandleOnCakeMillilitersVolumeChanged;
                OwnerCake.StackingComponent.CakeStacked += HandleOnCakeStacked;
                OwnerCake.StackingComponent.CakePopped += HandleOnCakePopped;
            }
            // Applies the height scale once at start, because the volume event only reports later
            // changes.
            UpdateTransformsToFitCakeVolume();
        }

        public override void Deinitialize()
        {
            base.Deinitialize();

            if (OwnerCake != null)
            {
                OwnerCake.MillilitersVolumeChanged -= HandleOnCakeMillilitersVolumeChanged;
                OwnerCake.StackingComponent.CakeStacked -= HandleOnCakeStacked;
                OwnerCake.StackingComponent.CakePopped -= HandleOnCakePopped;
            }
        }
        
        /// <summary>
        /// Flattens every stored clone list into one new list; it is empty on a cake whose clones
        /// were moved to the stack bottom.
        /// </summary>
        public List<Collider> GetCakeColliders()
        {
            List<Collider> list = new List<Collider>();

            foreach (var cakeToCollidersTuple in IntegratedCakePhysicsColliders)
            {
                list.AddRange(cakeToCollidersTuple.Value);
            }
            
            return list;
        }

        public void SetIsKinematic(bool isKinematic)
        {
            // OR-ing with the flag keeps a cake whose physics were handed to the stack bottom
            // kinematic, whatever the caller asks for.
            PhysicsRigidbody.isKinematic = isKinematic || IsPhysicsDisabled;
        }

        public void SetUseGravity(bool useGravity)
        {
            PhysicsRigidbody.useGravity = useGravity;
        }

        public void SetDetectCollisions(bool detectCollisions)
        {
            PhysicsRigidbody.detectCollisions = detectCollisions;
        }

        public void ActivatePhysics()
        {
            // The flag is cleared first so that later SetIsKinematic(false) calls take effect
            // again.
            IsPhysicsDisabled = false;
            PhysicsRigidbody.isKinematic = false;
            SetCollidersActiveState(true);
        }

        public void DeactivatePhysics()
        {
            IsPhysicsDisabled = true;
            PhysicsRigidbody.isKinematic = true;
            SetCollidersActiveState(false);
        }

        /// <summary>
        /// Tries, in order, the clone dictionary, physics objects listed in hierarchy data, each
        /// stacked cake's transform hierarchy, and finally this cake. The more specific lookups run
        /// first because clones and moved physics objects end up under the bottom cake's transform.
        /// Returns null when nothing matches.
        /// </summary>
        public Cake GetCakeByCollider(Collider collider)
        {
            Cake cake = FindCakeByIntegratedPhysicsColliders(collider);
            
            if (cake == null)
            {
                cake = FindCakeByPhysicsObjectHierarchyData(collider);
            }

            if (cake == null)
            {
                cake = FindCakeByHierarchyObject(collider);
            }

            if (cake == null && LanleTix.Utils.HasParent(collider.transform, OwnerCake.transform))
            {
                return OwnerCake;
            }

            return cake;
        }

        private Cake FindCakeByIntegratedPhysicsColliders(Collider collider)
        {
            foreach (KeyValuePair<CakePhysicsComponent,List<Collider>> kvp in IntegratedCakePhysicsColliders)
            {
                if (kvp.Value.Contains(collider))
                {
                    return kvp.Key.OwnerCake;
                }
            }

            return null;
        }

        private Cake FindCakeByHierarchyObject(Collider collider)
        {
            // Walks from the top cake down through CakeIsStackedOn, so the highest matching cake
            // is returned first.
            for (Cake cake = OwnerCake.StackingComponent.StackTopCake; cake != null; cake = cake.StackingComponent.CakeIsStackedOn)
            {
                if (LanleTix.Utils.HasParent(collider.transform,cake.transform))
                {
                    return cake;
                }
            }
        
            return null;
        }
        
        private Cake FindCakeByPhysicsObjectHierarchyData(Collider collider)
        {
            // Checks each stacked cake's physics objects wherever they are currently parented,
            // since integration moves them under the bottom cake.
            for (Cake cake = OwnerCake.StackingComponent.StackTopCake; cake != null; cake = cake.StackingComponent.CakeIsStackedOn)
            {
                CakePhysicsComponent pc = cake.PhysicsComponent;
                foreach (PhysicsObjectHierarchyData hierarchyData in pc.physicsObjectHierarchyDataCollection)
                {
                    if (LanleTix.Utils.HasParent(collider.transform, hierarchyData.PhysicsObject.transform))
                    {
                        return pc.OwnerCake;
                    }
                }
            }
            
            return null;
        }
        
        private void SetCollidersActiveState(bool state)
        {
            foreach (Collider collider in PhysicsColliders)
            {
                // Null entries, such as destroyed colliders, are skipped rather than toggled.
                if (collider != null)
                {
                    collider.enabled = state;
                }
            }
        }
        
        /// <summary>
        /// Runs on the cake being stacked, with the bottom cake's transform as parent. Instantiate
        /// with worldPositionStays true keeps each clone at its source's world pose. Every collider
        /// is expected to carry a MovableBackup, because the GetComponent result is used without a
        /// check.
        /// </summary>
        private List<Collider> CreatePhysicsCollidersCopy(Transform parent)
        {
            List<Collider> list = new List<Collider>();

            foreach (Collider collider in PhysicsColliders)
            {
                if (collider != null)
                {
                    var colliderCopy = Object.Instantiate(collider, parent, true);
                    colliderCopy.GetComponent<MovableBackup>().Attach(parent);
                    list.Add(colliderCopy);
                }
            }

            return list;
        }

        /// <summary>
        /// Rebuilds this cake's clones on the stack bottom: the old copies are destroyed and its
        /// physics reactivated, then fresh clones are made and the physics deactivated again. On
        /// the bottom cake itself, both calls return at once.
        /// </summary>
        public void ReintegrateCakePhysics()
        {
            OwnerCake.StackingComponent.StackBottomCake.PhysicsComponent.DeintegrateCakePhysics(OwnerCake);
            OwnerCake.StackingComponent.StackBottomCake.PhysicsComponent.IntegrateCakePhysics(OwnerCake);
        }

        /// <summary>
        /// Forwards down the CakeIsStackedOn chain so only the bottom cake owns clones. Example: C
        /// is stacked on B, which sits on A; B's handler forwards to A, and A clones C's colliders.
        /// </summary>
        private void IntegrateCakePhysics(Cake cake)
        {
            if (cake == OwnerCake)
            {
                return;
            }
            
            if (OwnerCake.StackingComponent.CakeIsStackedOn != null)
            {
                OwnerCake.StackingComponent.CakeIsStackedOn.PhysicsComponent.IntegrateCakePhysics(cake);
                return;
            }
            
            IntegratePhysicsColliders(cake);
            IntegratePhysicsObjects(cake);
        }

        /// <summary>
        /// Clones the new cake's colliders here and adopts the clones that cake held for cakes
        /// already on it, reparenting them to this transform. Dictionary.Add throws on a duplicate
        /// key, so a cake must be deintegrated before being integrated again, as
        /// ReintegrateCakePhysics does.
        /// </summary>
        private void IntegratePhysicsColliders(Cake cake)
        {
            List<Collider> addedColliders = cake.PhysicsComponent.CreatePhysicsCollidersCopy(transform);
            
            IntegratedCakePhysicsColliders.Add(cake.PhysicsComponent, addedColliders);

            foreach (KeyValuePair<CakePhysicsComponent,List<Collider>> kvp in cake.PhysicsComponent.IntegratedCakePhysicsColliders)
            {
                IntegratedCakePhysicsColliders.Add(kvp.Key ,kvp.Value);
                
                foreach (Collider collider in kvp.Value)
                {
                    collider.GetComponent<MovableBackup>().Attach(transform);
                }
            }
            // Clearing after the transfer leaves each clone list in exactly one dictionary.
            cake.PhysicsComponent.IntegratedCakePhysicsColliders.Clear();
            cake.PhysicsComponent.DeactivatePhysics();
        }
        
        private void IntegratePhysicsObjects(Cake cake)
        {
            // Covers the new cake and every cake resting on it, since a whole sub-stack can arrive
            // in one stack operation.
            List<Cake> cakesUp = cake.StackingComponent.GetAllCakesUpDirection();
            
            foreach (Cake c in cakesUp)
            {
                foreach (PhysicsObjectHierarchyData pod in c.PhysicsComponent.physicsObjectHierarchyDataCollection)
                {
                    pod.PhysicsObject.Detach();
                    pod.PhysicsObject.Attach(transform);
                }
            }
        }

        /// <summary>
        /// Mirrors IntegrateCakePhysics: it forwards to the stack bottom, drops the popped cake's
        /// clones, and returns its physics objects to their original parents.
        /// </summary>
        private void DeintegrateCakePhysics(Cake cake)
        {
            if (cake == OwnerCake)
            {
                return;
            }
            
            if (OwnerCake.StackingComponent.CakeIsStackedOn != null)
            {
                OwnerCake.StackingComponent.CakeIsStackedOn.PhysicsComponent.DeintegrateCakePhysics(cake);
                return;
            }

            DeintegratePhysicsColliders(cake);
            DeintegratePhysicsObjects(cake);

            // Cakes still resting on the popped cake move with it; the popped cake now owns their copies and objects.
            foreach (Cake c in cake.StackingComponent.GetAllCakesUpDirection())
            {
                // The popped cake's own entry was removed above; cakes without an entry here have
                // nothing to transfer.
                if (c == cake || !IntegratedCakePhysicsColliders.ContainsKey(c.PhysicsComponent))
                {
                    continue;
                }
                List<Collider> colliders = IntegratedCakePhysicsColliders[c.PhysicsComponent];
                IntegratedCakePhysicsColliders.Remove(c.PhysicsComponent);
                colliders.ForEach(collider => collider.GetComponent<MovableBackup>().Attach(cake.transform));
                cake.PhysicsComponent.IntegratedCakePhysicsColliders.Add(c.PhysicsComponent, colliders);
                foreach (PhysicsObjectHierarchyData pod in c.PhysicsComponent.physicsObjectHierarchyDataCollection)
                {
                    pod.PhysicsObject.Detach();
                    pod.PhysicsObject.Attach(cake.transform);
                }
            }
        }

        private void DeintegratePhysicsColliders(Cake cake)
        {
            // Without an entry this is a no-op; ActivatePhysics only runs for a cake that was
            // integrated.
            if (!IntegratedCakePhysicsColliders.ContainsKey(cake.PhysicsComponent))
            {
                return;
            }
            
            IntegratedCakePhysicsColliders[cake.PhysicsComponent].ForEach(collider => Destroy(collider.gameObject));
            cake.PhysicsComponent.ActivatePhysics();
            
            IntegratedCakePhysicsColliders.Remove(cake.PhysicsComponent);
        }
        
        private void DeintegratePhysicsObjects(Cake cake)
        {
            foreach (PhysicsObjectHierarchyData pod in cake.PhysicsComponent.physicsObjectHierarchyDataCollection)
            {
                pod.PhysicsObject.Detach();
                // Each object goes back to the parent recorded in its hierarchy data, not to the
                // popped cake.
                pod.PhysicsObject.Attach(pod.OriginalParent.transform);
            }
        }

        /// <summary>
        /// Destroys every clone this cake holds and leaves the dictionary empty.
        /// </summary>
        private void DestroyIntegratedCakePhysicsColliders()
        {
            foreach (KeyValuePair<CakePhysicsComponent,List<Collider>> kvp in IntegratedCakePhysicsColliders)
            {
                kvp.Value.ForEach(collider => Destroy(collider.gameObject));
            }
            IntegratedCakePhysicsColliders.Clear();
        }

        private void HandleOnCakeMillilitersVolumeChanged()
        {
            UpdateTransformsToFitCakeVolume();
        }
        
        private void HandleOnCakeStacked(Cake cake)
        {
            IntegrateCakePhysics(cake);
        }
        
        private void HandleOnCakePopped(Cake cake)
        {
            DeintegrateCakePhysics(cake);
        }

        /// <summary>
        /// Only y is changed on each transform, and x and z are kept.
        /// </summary>
        private void UpdateTransformsToFitCakeVolume()
        {
            if (NotScalable)
            {
                return;
            }

            foreach (Transform transformToScale in TransformsToFitCakeVolume)
            {
                Vector3 newLocalScale = transformToScale.localScale;
                
                float scaleHeight = OwnerCake.CentimetersHeight * HeightCentimeterToUnityUnitsMultiplier;
                // The clamp's upper bound equals the value, so this only raises small heights: 1.2
                // cm × 0.05 = 0.06 becomes 0.08, while 4 cm gives 0.2 unchanged.
                newLocalScale.y = Mathf.Clamp(scaleHeight, minHeightScale, scaleHeight);
                
                transformToScale.localScale = newLocalScale;
            }
        }
    }
}
