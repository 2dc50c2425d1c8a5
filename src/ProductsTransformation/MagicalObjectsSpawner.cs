namespace ProductsTransformation
{
    using System.Collections.Generic;
    using LanleTix;
    using UnityEngine;

    /// <summary>
    /// Spawns objects from type and ID pairs. SpawnElements queues a whole collection and spawns one
    /// element every spawn interval; the elements still waiting are CurrentObjectsIDCollection, so a
    /// save keeps them and a load queues them again. SpawnRandomObjectFromCollectionLooped spawns one
    /// random element of the collection given by SetObjectsIDCollection.
    /// </summary>
    public class MagicalObjectsSpawner : MonoBehaviour
    {
        [SerializeField] private Transform spawnPoint;
        [SerializeField] private float spawnInterval = .25f;

        private float timeToNextSpawn;
        private bool hasCustomSpawnPosition;
        private Vector3 customSpawnPosition;
        private Quaternion customSpawnRotation;

        public bool IsInitialized { get; private set; }
        public bool IsSpawning => IsInitialized && CurrentObjectsIDCollection.GetIDCount() > 0;
        public ObjectsIDCollection CurrentObjectsIDCollection { get; private set; } = new ObjectsIDCollection();
        private ObjectsIDCollection RandomObjectsIDCollection { get; set; } = new ObjectsIDCollection();

        private static readonly ObjectType[] spawnableTypes =
        {
            ObjectType.Product,
            ObjectType.Container,
            ObjectType.Tool,
            ObjectType.DummyMovable
        };

        public void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }
            CurrentObjectsIDCollection = new ObjectsIDCollection();
            timeToNextSpawn = 0f;
            IsInitialized = true;
        }

        /// <summary>
        /// Drops the elements still waiting; nothing more is spawned until Initialize runs again.
        /// </summary>
        public void Deinitialize()
        {
            if (!IsInitialized)
            {
                return;
            }
            CurrentObjectsIDCollection.Clear();
            IsInitialized = false;
        }

        public void SpawnElements(ObjectsIDCollection objectsIDCollection)
        {
            if (objectsIDCollection == null)
            {
                return;
            }
            Initialize();
            CurrentObjectsIDCollection.AddElementsPresentInCollection(objectsIDCollection);
        }

        public void SetObjectsIDCollection(ObjectsIDCollection objectsIDCollection)
        {
            RandomObjectsIDCollection = objectsIDCollection != null ? objectsIDCollection.Copy() : new ObjectsIDCollection();
        }

        /// <summary>
        /// Every later spawn is placed at this pose instead of the spawn point.
        /// </summary>
        public void SetCustomSpawnPosition(Vector3 position, Quaternion rotation)
        {
            hasCustomSpawnPosition = true;
            customSpawnPosition = position;
            customSpawnRotation = rotation;
        }

        /// <summary>
        /// Draws random elements until one of them spawns; an ID that spawns nothing is left out of
        /// the next draws. Returns null when no element of the collection can be spawned.
        /// </summary>
        public MonoBehaviour SpawnRandomObjectFromCollectionLooped()
        {
            var candidates = new List<KeyValuePair<ObjectType, int>>();
            foreach (ObjectType objectType in spawnableTypes)
            {
                foreach (int id in RandomObjectsIDCollection.GetIDCollection(objectType))
                {
                    candidates.Add(new KeyValuePair<ObjectType, int>(objectType, id));
                }
            }

            while (candidates.Count > 0)
            {
                int index = Random.Range(0, candidates.Count);
                MonoBehaviour spawned = SpawnObject(candidates[index].Key, candidates[index].Value);
                if (spawned != null)
                {
                    return spawned;
                }
                candidates.RemoveAt(index);
            }
            return null;
        }

        protected virtual void Update()
        {
            if (!IsSpawning)
            {
                return;
            }

            timeToNextSpawn -= Time.deltaTime;
            if (timeToNextSpawn > 0f)
            {
                return;
            }
            timeToNextSpawn = spawnInterval;

            foreach (ObjectType objectType in spawnableTypes)
            {
                List<int> ids = CurrentObjectsIDCollection.GetIDCollection(objectType);
                if (ids.Count > 0)
                {
                    int id = ids[0];
                    CurrentObjectsIDCollection.RemoveID(objectType, id);
                    SpawnObject(objectType, id);
                    return;
                }
            }
        }

        private MonoBehaviour SpawnObject(ObjectType objectType, int id)
        {
            Vector3 position;
            Quaternion rotation;
            if (hasCustomSpawnPosition)
            {
                position = customSpawnPosition;
                rotation = customSpawnRotation;
            }
            else
            {
                Transform origin = spawnPoint != null ? spawnPoint : transform;
                position = origin.position;
                rotation = origin.rotation;
            }

            switch (objectType)
            {
                case ObjectType.Product:
                    return TemporalSingleton<ProductsManager>.Me.CreateProduct(id, position, Vector3.one, rotation);
                case ObjectType.Container:
                    return Game.KitchenServices.ObjectsFactory.CreateContainer(id, position, Vector3.one, rotation);
                case ObjectType.Tool:
                    return Game.KitchenServices.ObjectsFactory.CreateTool(id, position, rotation, Vector3.one);
                case ObjectType.DummyMovable:
                    return Game.KitchenServices.ObjectsFactory.CreateDummy(id, position, rotation);
                default:
                    return null;
            }
        }
    }
}
