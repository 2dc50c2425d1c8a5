/*
 * Exposes the topping-holder interface on one object while forwarding every call and event
 * subscription to a CakeTopping, so all topping data lives in that single component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Baking
{
    public class CakeToppingProxy : MonoBehaviour, IToppingHolder
    {
        [SerializeField]
        private CakeTopping ownerCakeTopping;

        /// <summary>
        /// Handlers are attached to the owner's event, so subscribers here receive the owner's
        /// notifications; the owner instance serves as the lock.
        /// </summary>
        public event Action ToppingChanged
        {
            add
            {
                lock (ownerCakeTopping)
                {
                    ownerCakeTopping.ToppingChanged += value;
                }
            }
            remove
            {
                lock (ownerCakeTopping)
                {
                    ownerCakeTopping.ToppingChanged -= value;
                }
            }
        }

        public IReadOnlyList<ToppingBase> ToppingTypes => ownerCakeTopping.ToppingTypes;
        /// <summary>
        /// Returns the owner's transform, not this object's.
        /// </summary>
        public Transform ScalingTransform => ownerCakeTopping.transform;

        public void AddVirtualTopping(int toppingID, float weightVolume)
        {
            ownerCakeTopping.AddVirtualTopping(toppingID, weightVolume);
        }

        public void AddPhysicalTopping(int toppingID, float weightVolume, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            ownerCakeTopping.AddPhysicalTopping(toppingID, weightVolume, position, rotation, scale);
        }

        public void RemoveToppings()
        {
            ownerCakeTopping.RemoveToppings();
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; it picks the
        /// CakeTopping on this object or its nearest ancestor.
        /// </summary>
        protected virtual void Reset()
        {
            ownerCakeTopping = GetComponentInParent<CakeTopping>();
        }
    }
}
