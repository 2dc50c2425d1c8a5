/*
 * A base poolable MonoBehaviour whose alive flag stays in step with its GameObject's active state
 * whenever SetAlive is called.
 */
using UnityEngine;

namespace Sushi
{
    public class PoolableObject : MonoBehaviour, IPoolableObject
    {
        public virtual bool IsAlive { get; protected set; }
        
        public virtual void SetAlive(bool alive)
        {
            IsAlive = alive;
            gameObject.SetActive(alive);
        }
    }
}
