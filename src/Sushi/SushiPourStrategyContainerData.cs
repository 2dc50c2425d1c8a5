/*
 * Exposes an inspector-set quantity to keep in a container, read-only at runtime.
 */
using UnityEngine;

namespace Sushi
{
    public class SushiPourStrategyContainerData : MonoBehaviour
    {
        [SerializeField] private float quantityToKeepInContainer;
        public float QuantityToKeepInContainer => quantityToKeepInContainer;
    }
}
