/*
 * Pre-instantiates a fixed number of inactive clones of one template and hands them out in
 * first-in, first-out order, activating each on Take and deactivating it on Put. When the queue is
 * empty, Take can clone a new object on demand, which also raises Size so the returned extra
 * object fits back in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    public class SingleObjectPool<T> where T : UnityEngine.Object, IPoolableObject
    {
        private readonly Queue<T> queue;
        private readonly T templateObject;
        private readonly Transform poolParent;

        /// <summary>
        /// Counts idle objects only. Size counts idle objects plus those handed out.
        /// </summary>
        public int Count => queue.Count;
        
        public int Size { get; private set; }
        
        public SingleObjectPool(int size, T templateObject, Transform poolParent)
        {
            if (templateObject == null)
            {
                throw new ArgumentNullException(nameof(templateObject), 
                    "Cannot construct a pool with null as template object");
            }
            
            Size = size;
            this.templateObject = templateObject;
            this.poolParent = poolParent;

            queue = new Queue<T>(Size);
            
            // Clones start under poolParent and inactive, so nothing is shown until it is taken.
            for (int i = 0; i < size; i++)
            {
                var obj = UnityEngine.Object.Instantiate(templateObject, poolParent);
                obj.SetAlive(false);
                queue.Enqueue(obj);
            }
        }

        public T Take(bool allowExtension = true, Transform overrideParent = null)
        {
            var obj = null as T;

            if (queue.Count > 0)
            {
                obj = queue.Dequeue();
            }
            else if (allowExtension)
            {
                // Only overflow clones use overrideParent. The parameter is ignored when an idle
                // object is available.
                obj = Extend(overrideParent);
            }
            else
            {
                throw new InvalidOperationException("Pool is empty and request doesn't allow extending.");
            }
            
            obj.SetAlive(true);
            return obj;
        }

        public void Put(T obj)
        {
            // Once all Size objects are idle, a further Put means the object did not come from
            // this pool or was already returned.
            if (queue.Count == Size)
            {
                throw new InvalidOperationException("Cannot put when pool is full.");
            }

            // Guards against a double return. For example, with Size 3 and two objects taken,
            // putting the same object back twice passes the full check (queue count 2) but fails
            // here.
            if (!obj.IsAlive)
            {
                throw new InvalidOperationException("Trying to dispose of an object that wasn't in use");
            }

            obj.SetAlive(false);
            queue.Enqueue(obj);
        }

        private T Extend(Transform overrideParent = null)
        {
            var obj = UnityEngine.Object.Instantiate(templateObject, overrideParent ?? poolParent);
            // Raising Size keeps the full check in Put consistent once this extra object comes
            // back.
            Size += 1;
            return obj;
        }
    }
}
