/*
 * A multiset of integer IDs grouped by ObjectType, stored as a list of per-type groups so Unity
 * and Newtonsoft can serialize it. A group is created on the first add for its type and found by
 * linear search. Removal takes out one occurrence per ID, and Copy duplicates every group's list.
 */
namespace ProductsTransformation {
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using UnityEngine;

    [System.Serializable]
    public class ObjectsIDCollection {
        [JsonRequired]
        [SerializeField] private List<ObjectTypeIDCollection> collectionOfObjectTypeIDCollection;
        
        private List<ObjectTypeIDCollection> CollectionOfObjectTypeIDCollection { get => collectionOfObjectTypeIDCollection; set => collectionOfObjectTypeIDCollection = value; }

        public ObjectsIDCollection() {
            CollectionOfObjectTypeIDCollection = new List<ObjectTypeIDCollection>();
        }

        /// <summary>
        /// Sums over all groups, counting duplicates: Product [1,1] plus Tool [4] gives 3.
        /// </summary>
        public int GetIDCount() {
            int result = 0;
            foreach (var objectTypeIDCollection in CollectionOfObjectTypeIDCollection) {
                result += objectTypeIDCollection.IDCollection.Count;
            }
            return result;
        }

        /// <summary>
        /// Deep copy: each group gets its own list, so edits to the copy never reach this instance.
        /// </summary>
        public ObjectsIDCollection Copy() {
            ObjectsIDCollection result = new ObjectsIDCollection();
            foreach (var objectTypeIDCollection in CollectionOfObjectTypeIDCollection) {
                result.CollectionOfObjectTypeIDCollection.Add(objectTypeIDCollection.Copy());
            }
            return result;
        }

        /// <summary>
        /// Drops the groups themselves, so GetIDCollection then returns a new empty list for every
        /// type.
        /// </summary>
        public void Clear() {
            CollectionOfObjectTypeIDCollection.Clear();
        }
        
        /// <summary>
        /// List.Remove takes only the first match per ID: [4,4,5] minus [4] leaves [4,5]. Types
        /// this collection lacks are skipped, and a group emptied this way stays in place.
        /// </summary>
        public void RemoveElementsPresentInCollection(ObjectsIDCollection collection) {
            foreach (var otherObjectTypeIDCollection in collection.CollectionOfObjectTypeIDCollection) {
                ObjectTypeIDCollection selfObjectTypeIDCollection =
                    FindObjectTypeIDCollection(otherObjectTypeIDCollection.ObjectType);
                selfObjectTypeIDCollection?.RemoveElementsPresentInCollection(otherObjectTypeIDCollection);
            }
        }

        /// <summary>
        /// Appends every ID, duplicates included, creating a group for any type not yet present.
        /// </summary>
        public void AddElementsPresentInCollection(ObjectsIDCollection collection) {
            foreach (var otherObjectTypeIDCollection in collection.CollectionOfObjectTypeIDCollection) {
                ObjectTypeIDCollection selfObjectTypeIDCollection =
                    FindObjectTypeIDCollection(otherObjectTypeIDCollection.ObjectType);
                if (selfObjectTypeIDCollection == null) {
                    selfObjectTypeIDCollection = new ObjectTypeIDCollection(otherObjectTypeIDCollection.ObjectType);
                    CollectionOfObjectTypeIDCollection.Add(selfObjectTypeIDCollection);
                }
                selfObjectTypeIDCollection.AddElementsPresentInCollection(otherObjectTypeIDCollection);
            }
        }

        public void AddID(ObjectType objectType, int id) {
            var objectTypeIDCollection = FindObjectTypeIDCollection(objectType);
            if (objectTypeIDCollection == null) {
                objectTypeIDCollection = new ObjectTypeIDCollection(objectType);
                CollectionOfObjectTypeIDCollection.Add(objectTypeIDCollection);
            }
            objectTypeIDCollection.Add(id);
        }

        public void RemoveID(ObjectType objectType, int id) {
            var objectTypeIDCollection = FindObjectTypeIDCollection(objectType);
            if (objectTypeIDCollection != null) {
                objectTypeIDCollection.Remove(id);
            }
        }

        /// <summary>
        /// An existing group's own list is returned, so changes made by the caller alter this
        /// collection. For a missing type, a detached empty list is returned.
        /// </summary>
        public List<int> GetIDCollection(ObjectType objectType) {
            var objectTypeIDCollection = FindObjectTypeIDCollection(objectType);
            if (objectTypeIDCollection != null) {
                return objectTypeIDCollection.IDCollection;
            }
            return new List<int>();
        }

        /// <summary>
        /// Returns the first group of that type; AddID and AddElementsPresentInCollection search
        /// here before creating a group.
        /// </summary>
        private ObjectTypeIDCollection FindObjectTypeIDCollection(ObjectType objectType) {
            foreach (var objectTypeIDCollection in CollectionOfObjectTypeIDCollection) {
                if (objectTypeIDCollection.ObjectType == objectType) {
                    return objectTypeIDCollection;
                }
            }
            return null;
        }
        
        [System.Serializable]
        private class ObjectTypeIDCollection {
            [JsonRequired]
            [SerializeField]private ObjectType objectType;
            [JsonRequired]
            [SerializeField]private List<int> idCollection;
            
            public ObjectType ObjectType { get => objectType; private set => objectType = value; }
            public List<int> IDCollection { get => idCollection; private set => idCollection = value; }

            public ObjectTypeIDCollection() {
                IDCollection = new List<int>();
            }

            public ObjectTypeIDCollection(ObjectType objectType) {
                ObjectType = objectType;
                IDCollection = new List<int>();
            }

            /// <summary>
            /// The new list keeps the copy's IDs independent of this group.
            /// </summary>
            public ObjectTypeIDCollection Copy() {
                var result = new ObjectTypeIDCollection {
                    ObjectType = ObjectType,
                    IDCollection = new List<int>(IDCollection)
                };
                return result;
            }
            
            public void RemoveElementsPresentInCollection(ObjectTypeIDCollection other) {
                foreach (int id in other.IDCollection) {
                    IDCollection.Remove(id);
                }
            }
            
            public void AddElementsPresentInCollection(ObjectTypeIDCollection other) {
                foreach (int id in other.IDCollection) {
                    IDCollection.Add(id);
                }
            }

            public void Add(int id) {
                IDCollection.Add(id);
            }

            public void Remove(int id) {
                IDCollection.Remove(id);
            }
        }
    }
}
