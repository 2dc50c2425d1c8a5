/*
 * Records whether a sliced product is valid. Marking it invalid swaps the part's mesh to
 * jaggedMesh and applies the jagged metallic map, normal map and tint to the renderer's material.
 */
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class SushiSlicedProductState : MonoBehaviour
    {
        [SerializeField] private ProductPart productPart;
        [SerializeField] private MeshFilter meshFilter;
        [SerializeField] private MeshRenderer meshRenderer;
        [SerializeField] private Mesh jaggedMesh;
        [SerializeField] private Texture2D jaggedMetallicTexture;
        [SerializeField] private Texture2D jaggedNormalMapTexture;
        [SerializeField] private Color jaggedTint = Color.white;

        public bool IsValid { get; private set; } = true;

        public void SetIsValid(bool valid)
        {
            IsValid = valid;

            // Nothing changes visually when the product is valid, or when the mesh filter or any
            // jagged asset is unassigned; IsValid is still updated in every case.
            if (IsValid ||
                meshFilter == null ||
                jaggedMesh == null ||
                jaggedMetallicTexture == null ||
                jaggedNormalMapTexture == null)
            {
                return;
            }

            SetJaggedVisuals();
        }

        private void SetJaggedVisuals()
        {
            productPart.ChangeMesh(jaggedMesh);
            // In Unity, reading meshRenderer.material gives this renderer its own material
            // instance, so these changes don't reach other objects sharing the material.
            meshRenderer.material.SetTexture("_MetalicMap", jaggedMetallicTexture);
            meshRenderer.material.SetTexture("_NormalMap", jaggedNormalMapTexture);
            meshRenderer.material.SetColor("_Color", jaggedTint);
        }
    }
}
