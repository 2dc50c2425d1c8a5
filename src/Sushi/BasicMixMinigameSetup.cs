/*
 * Scene component holding serialized references for the mix minigame (spoon parents, circle
 * center, two bound transforms and a radius) and exposing them as read-only properties.
 */
using UnityEngine;

namespace Sushi
{
    public sealed class BasicMixMinigameSetup : MonoBehaviour
    {
        [SerializeField] private Transform spoonMovingParent;
        [SerializeField] private Transform spoonParent;
        [SerializeField] private Transform circleCenterTransform;
        [SerializeField] private Transform circleMinimumTransform;
        [SerializeField] private Transform circleMaximumTransform;
        [SerializeField] private float radius;

        public Transform SpoonMovingParent => spoonMovingParent;
        public Transform SpoonParent => spoonParent;
        public Transform CircleCenterTransform => circleCenterTransform;
        /// <summary>
        /// Minimum and maximum positions are read live from their transforms on each access.
        /// </summary>
        public Vector3 CircleMinimumPosition => circleMinimumTransform.position;
        public Vector3 CircleMaximumPosition => circleMaximumTransform.position;
        public float Radius => radius;
    }
}
