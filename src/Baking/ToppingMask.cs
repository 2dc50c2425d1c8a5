/*
 * Exposes one inspector-assigned collider that the topping sensor collects as a mask.
 */
using UnityEngine;

namespace Baking
{
    public class ToppingMask : MonoBehaviour, IDecorationMask
    {
        [SerializeField] private Collider maskCollider = null;

        public Collider MaskCollider => maskCollider;
    }
}
