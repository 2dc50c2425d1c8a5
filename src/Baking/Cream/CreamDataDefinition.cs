/*
 * Serializable settings for one kind of cream, edited in the Unity inspector. They hold the
 * CreamType, the line and shape component prefabs with their materials, the spacing and segment
 * limit of line paths, and the scale range and growth timing of shapes. Read-only properties
 * expose each field. The factory reads the prefabs, and CreamDataDefinitionInstance reads the
 * materials and the color property name.
 */
using UnityEngine;

namespace Baking.Cream
{
    [System.Serializable]
    public class CreamDataDefinition
    {
        [Header("Type")]
        [SerializeField] private CreamType creamType;

        [Header("Line cream data")]
        [SerializeField] private BaseCreamComponent lineCreamComponent;
        [SerializeField] private Material lineCreamMaterial;
        [SerializeField] private float distanceBetweenLineCreamPathPoints;
        [SerializeField] private int maxLengthOfLineCreamPathSegments;

        [Header("Shape cream data")]
        [SerializeField] private ShapeCreamComponent shapeCreamComponent;
        [SerializeField] private Material shapeCreamMaterial;
        [SerializeField] private Vector3 minScaleOfCreamShape;
        [SerializeField] private Vector3 maxScaleOfCreamShape;
        [SerializeField] private float timeBeforeShapeStartScaling;
        [SerializeField] private float creamShapeScalingSpeed;

        [Header("Other data")]
        [SerializeField] private string creamMaterialColorPropertyName;

        public CreamType CreamType => creamType;
        public float DistanceBetweenLineCreamPathPoints => distanceBetweenLineCreamPathPoints;
        public int MaxLengthOfLineCreamPathSegments => maxLengthOfLineCreamPathSegments;
        public Vector3 MinScaleOfCreamShape => minScaleOfCreamShape;
        public Vector3 MaxScaleOfCreamShape => maxScaleOfCreamShape;
        /// <summary>
        /// Exposes timeBeforeShapeStartScaling under a different name.
        /// </summary>
        public float DelayBeforeShapeStartScaling => timeBeforeShapeStartScaling;
        public float CreamShapeScalingSpeed => creamShapeScalingSpeed;
        public string CreamMaterialColorPropertyName => creamMaterialColorPropertyName;
        public ICreamComponent LineCreamComponent => lineCreamComponent;
        public Material LineCreamMaterial => lineCreamMaterial;
        public ICreamComponent ShapeCreamComponent => shapeCreamComponent;
        public Material ShapeCreamMaterial => shapeCreamMaterial;
    }
}
