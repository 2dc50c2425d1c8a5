/*
 * Each frame, finds colliders inside a sphere given by a configured SphereCollider and picks at
 * most one candidate component per collider. It skips its own hierarchy and anything the player is
 * interacting with. Each new candidate has its ID recorded by type, is shrunk and then destroyed,
 * and triggers the Inserted event. InsertedObjects ensures each object is recorded once while it
 * shrinks. Initialize must run before the first Update, because it allocates the lists and buffers
 * used there.
 */
namespace ProductsTransformation {
    using System;
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;

    public class ObjectsContainer : MonoBehaviour {
        [Header("[ Sphere collider which determine contains trigger. Must be disabled. ]")]
        [SerializeField] private SphereCollider insertionCheckSphereCollider;
        [SerializeField] private LayerMask layersToCheck;

        /// <summary>
        /// Target uniform scale and duration of the shrink played on each inserted object before it
        /// is destroyed.
        /// </summary>
        [SerializeField] private float insertionObjectScaleSet = .01f;
        [SerializeField] private float insertionObjectScaleTime = .25f;
        
        public event Action<MonoBehaviour> Inserted;
        
        private SphereCollider InsertionCheckSphereCollider => insertionCheckSphereCollider;
        private LayerMask LayersToCheck => layersToCheck;
        private float InsertionObjectScaleSet => insertionObjectScaleSet;
        private float InsertionObjectScaleTime => insertionObjectScaleTime;

        /// <summary>
        /// Fixed 128-slot buffer for OverlapSphereNonAlloc. At most that many colliders are seen
        /// per frame, and the rest are ignored for that frame.
        /// </summary>
        private Collider[] CurrentSphereCheckColliders { get; set; }
        /// <summary>
        /// Prevents an object still shrinking inside the sphere from being recorded again in later
        /// frames.
        /// </summary>
        private List<MonoBehaviour> InsertedObjects { get; set; }
        private List<MonoBehaviour> CurrentObjectsInRange { get; set; }
        private ObjectsIDCollection CurrentObjectsIDCollection { get; set; }


        public void Initialize() {
            InsertedObjects = new List<MonoBehaviour>();
            CurrentObjectsInRange = new List<MonoBehaviour>();
            CurrentSphereCheckColliders = new Collider[128];
            CurrentObjectsIDCollection = new ObjectsIDCollection();
        }

        public void Deinitialize() {
            /* do nothing */
        }

        /// <summary>
        /// Leftover objects are destroyed unless the player is interacting with them. Unity's
        /// overloaded null check skips objects already destroyed by their shrink callback.
        /// </summary>
        public void ClearContent() {
            foreach (var objectInContainer in InsertedObjects) {
                if (objectInContainer != null && objectInContainer.gameObject != null && IsInInteractionWithPlayer(objectInContainer as IMovable) == false) {
                    Destroy(objectInContainer.gameObject);
                }
            }
            InsertedObjects.Clear();
            CurrentObjectsInRange.Clear();
            CurrentObjectsIDCollection.Clear();
        }

        /// <summary>
        /// A copy, so the transformer's edits never change the recorded contents.
        /// </summary>
        public ObjectsIDCollection GetContentObjectsIDCollection() {
            return CurrentObjectsIDCollection.Copy();
        }

        protected virtual void Update() {
            UpdateSelfState();
        }

        /// <summary>
        /// The in-range list is rebuilt every frame. A rejected collider contributes a single null
        /// entry, which InsertObject ignores.
        /// </summary>
        private void UpdateSelfState() {
            CurrentObjectsInRange.Clear();
            
            int collidersResultCount = PerformCollidersSphereCheck();
            for (int i = 0; i < collidersResultCount; i++) {
                Collider collider = CurrentSphereCheckColliders[i];

                MonoBehaviour monoBehaviourToInsert = TryGetValidObjectToInsert(collider);
                if (CurrentObjectsInRange.Contains(monoBehaviourToInsert) == false) {
                    CurrentObjectsInRange.Add(monoBehaviourToInsert);
                }
            }

            for (int i = 0; i < CurrentObjectsInRange.Count; i++) {
                InsertObject(CurrentObjectsInRange[i]);
            }
        }

        /// <summary>
        /// GetComponentInParent searches the collider's object and its ancestors. When several
        /// types are found, ProductPart wins, then Product, Container, Tool, and finally
        /// DummyMovable.
        /// </summary>
        private MonoBehaviour TryGetValidObjectToInsert(Collider collider) {
            if (HasSameRoot(collider.transform) || IsInInteractionWithPlayer(collider.GetComponentInParent<IMovable>())) {
                return null;
            }

            ProductPart productPart = collider.GetComponentInParent<ProductPart>();
            Product product = collider.GetComponentInParent<Product>();
            Container container = collider.GetComponentInParent<Container>();
            Tool tool = collider.GetComponentInParent<Tool>();
            DummyMovable dummyMovable = collider.GetComponentInParent<DummyMovable>();

            if (productPart != null) { return productPart; }

            if (product != null) { return product; }

            if (container != null) { return container; }

            if (tool != null) { return tool; }

            if (dummyMovable != null) { return dummyMovable; }

            return null;
        }
        
        private bool HasSameRoot(Transform other) {
            return other.root == transform.root;
        }

        private bool IsInInteractionWithPlayer(IMovable movable) {
            // && binds tighter than ||, so this is true either when the movable is the player's
            // active movable or when the ActionsManager reports it as current. The second check
            // runs even for a null movable.
            if (movable != null && Player.Me.ActiveMovable != null && Player.Me.ActiveMovable == movable || LanleTix.Singleton<ActionsManager>.Me.IsCurrentMovable(movable)) {
                return true;
            }
            
            return false;
        }

        private int PerformCollidersSphereCheck() {
            // The world radius is the local radius times the largest lossy scale component, e.g.
            // radius 0.5 with scale (2,1,1) gives 1.0.
            Vector3 containerScale = InsertionCheckSphereCollider.transform.lossyScale;
            float containerScaleMax = Mathf.Max(containerScale.x, containerScale.y, containerScale.z);
            
            float sphereRadius = InsertionCheckSphereCollider.radius * containerScaleMax;
            int collidersResultCount = Physics.OverlapSphereNonAlloc(
                InsertionCheckSphereCollider.transform.position,
                sphereRadius,
                CurrentSphereCheckColliders, 
                LayersToCheck
            );
            return collidersResultCount;
        }

        /// <summary>
        /// Discarded tools and movables return before being added to InsertedObjects. They are not
        /// shrunk, raise no event and are checked again every frame.
        /// </summary>
        private void InsertObject(MonoBehaviour objectToInsert) {
            if (objectToInsert == null || InsertedObjects.Contains(objectToInsert)) {
                return;
            }

            if (objectToInsert is Product) {
                CurrentObjectsIDCollection.AddID(ObjectType.Product,(objectToInsert as Product).ID); 
            } else if (objectToInsert is ProductPart) {
                // Product parts are recorded under ObjectType.Product, just like whole products.
                CurrentObjectsIDCollection.AddID(ObjectType.Product,(objectToInsert as ProductPart).ID); 
            } else if (objectToInsert is Container) {
                CurrentObjectsIDCollection.AddID(ObjectType.Container,(objectToInsert as Container).id);
            } else if (objectToInsert is Tool) {
                Tool tool = (objectToInsert as Tool);
                if (Game.Configurations.Common.ObjectsTransformations.ToolsToDiscardInTransformation.Contains(tool.id)) {
                    return;
                }
                CurrentObjectsIDCollection.AddID(ObjectType.Tool,tool.id);
            } else if (objectToInsert is DummyMovable) {
                DummyMovable dummyMovable = (objectToInsert as DummyMovable);
                if (Game.Configurations.Common.ObjectsTransformations.MovablesToDiscardInTransformation.Contains(dummyMovable.id)) {
                    return;
                }
                CurrentObjectsIDCollection.AddID(ObjectType.DummyMovable,dummyMovable.id);
            }
            
            // Inserted is raised immediately, while the object still exists. The object is
            // destroyed only when the shrink tween completes.
            objectToInsert.transform.DOScale(
                InsertionObjectScaleSet,
                InsertionObjectScaleTime
            ).OnComplete(() => {
                Destroy(objectToInsert.gameObject);
            });
            InsertedObjects.Add(objectToInsert);
            OnInserted(objectToInsert);
        }

        private void OnInserted(MonoBehaviour monoBehaviour) {
            Inserted?.Invoke(monoBehaviour);
        }
    }
}
