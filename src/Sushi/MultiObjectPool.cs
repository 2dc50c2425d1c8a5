/*
 * Keeps one SingleObjectPool per prefab, keyed by the prefab's Id, so callers can take either a
 * random kind of object or a specific kind and later return it. Put sends each object back to the
 * pool matching its own Id, so an object must keep the Id of the prefab it was cloned from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class MultiObjectPool<T> where T : UnityEngine.Object, IMultiPoolableObject
    {
        /// <summary>
        /// The key is the prefab Id, so two prefabs sharing an Id make the constructor throw from
        /// Dictionary.Add.
        /// </summary>
        private readonly Dictionary<string, SingleObjectPool<T>> pools;
        
        public MultiObjectPool(IReadOnlyCollection<T> prefabs, int poolSizePerPrefab, Transform poolParent)
        {
            if (prefabs.Count == 0)
            {
                throw new InvalidOperationException("Cannot initialize MultiObjectPool with no prefabs");
            }

            pools = new Dictionary<string, SingleObjectPool<T>>(prefabs.Count);
            
            foreach (var prefab in prefabs)
            {
                var pool = new SingleObjectPool<T>(poolSizePerPrefab, prefab, poolParent);
                pools.Add(prefab.Id, pool);
            }
        }

        /// <summary>
        /// Picks uniformly among pools that still hold idle objects. When every pool is empty it
        /// falls back to the first pool, which either grows by one or throws, depending on
        /// allowPoolExtension.
        /// </summary>
        public T TakeRandom(bool allowPoolExtension = true)
        {
            var nonEmptyPools = pools.Where(x => x.Value.Count > 0).ToArray();

            if (nonEmptyPools.Any())
            {
                return nonEmptyPools.RandomElement().Value.Take(allowPoolExtension);
            }
            
            return pools.First()
                        .Value
                        .Take(allowPoolExtension);
        }

        public bool TryTakeById(string id, out T obj)
        {
            if (pools.TryGetValue(id, out var pool))
            {
                // Take runs with its defaults here, so an empty pool grows instead of failing.
                obj = pool.Take();
                return true;
            }

            obj = null;
            return false;
        }
        
        public T TakeById(string id)
        {
            if (pools.TryGetValue(id, out var pool))
            {
                return pool.Take();
            }
            else
            {
                throw new InvalidOperationException("Cannot take by Id when there's no pool that owns objects with"
                                                    + " this Id. Id=" + id);
            }
        }

        public void Put(T obj)
        {
            // An Id with no pool makes the dictionary indexer throw KeyNotFoundException.
            pools[obj.Id].Put(obj);
        }
    }
}
