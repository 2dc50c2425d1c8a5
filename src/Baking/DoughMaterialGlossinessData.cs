/*
 * A serializable pairing of a glossiness range with a moisture value range, both stored as Vector2
 * and exposed through read-only properties.
 */
using System;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class DoughMaterialGlossinessData
    {
        [SerializeField]
        private Vector2 glossinessRange;

        [SerializeField]
        private Vector2 requiredMoistureValueRange;

        public Vector2 GlossinessRange => glossinessRange;
        public Vector2 RequiredMoistureValueRange => requiredMoistureValueRange;
    }
}
