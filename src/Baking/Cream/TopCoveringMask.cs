/*
 * Decoration mask exposing its inspector-assigned collider through MaskCollider.
 */
using UnityEngine;

namespace Baking.Cream
{
    public class TopCoveringMask : MonoBehaviour, IDecorationMask
    {
        [SerializeField]
        private Collider maskCollider;

        public Collider MaskCollider => maskCollider;
    }
}
