/*
 * A serializable pairing of a dough material with a puffiness value range, stored as a Vector2,
 * exposed through read-only properties.
 */
using System;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class DoughMaterialData
    {
        [SerializeField]
        private Material doughMaterial;

        [SerializeField]
        private Vector2 requiredPuffinessValueRange;

        public Material DoughMaterial => doughMaterial;
        public Vector2 RequiredPuffinessValueRange => requiredPuffinessValueRange;
    }
}
