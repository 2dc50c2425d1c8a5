/*
 * Asset giving a product's portion size in grams and a portion cap, from which the gram maximum is
 * derived.
 */
using UnityEngine;

namespace Sushi
{
    [CreateAssetMenu(fileName = "BlobProductSettings", menuName = "Sushi/Blob Product Settings")]
    public class BlobProductSettings : ScriptableObject
    {
        [SerializeField] private float portionGramQuantity;
        [SerializeField] private int maximumPortionCount;

        public float PortionGramQuantity => portionGramQuantity;
        public int MaximumPortionCount => maximumPortionCount;

        /// <summary>
        /// Example: 25 g portions with a cap of 4 give 100 g.
        /// </summary>
        public float MaximumGramQuantity => maximumPortionCount * portionGramQuantity;
    }
}
