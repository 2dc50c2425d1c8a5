/*
 * Holds the wasabi grating surface, where the painted mesh collects stains from the paint system.
 * UpdateMaterials copies that stain mask into a render texture and feeds it, along with the stain
 * normal map, to the result mesh's material. Start creates the render texture and caches both
 * renderers before subscribing to PaintData initialization, so the refresh finds them in place.
 */
using CS;
using ch.sycoforge.Decal;
using UnityEngine;

namespace Sushi {
    public class WasabiGraterVisuals : MonoBehaviour {
        [SerializeField]
        private int maskRenderTextureSize;
        [SerializeField]
        private GameObject paintedMeshObject;
        [SerializeField]
        private GameObject resultMeshObject;
        [SerializeField]
        private PaintData paintData;
        /// <summary>
        /// Overwritten in Initialize at Start; its descriptor sizes the brush's temporary buffers.
        /// </summary>
        [SerializeField, ReadOnly]
        private RenderTexture paintedMaskRenderTexture;

        private MeshRenderer paintedMeshObjectRenderer;
        private MeshRenderer resultMeshObjectRenderer;

        private static readonly int FlowMap =
            Shader.PropertyToID("_FlowMap");
        private static readonly int HeightBlendMap =
            Shader.PropertyToID("_HeightBlendMap");
        private static readonly int StainMaskMap =
            Shader.PropertyToID("_StainMaskMap");
        private static readonly int StainMaskNormalMap =
            Shader.PropertyToID("_StainMaskNormalMap");

        public RenderTexture PaintedMaskRenderTexture {
            get => paintedMaskRenderTexture;
            private set => paintedMaskRenderTexture = value;
        }

        public PaintData PaintData => paintData;

        protected virtual void Start() {
            Initialize();
            paintData.Initialized += UpdateMaterials;
        }

        protected virtual void OnDestroy() {
            paintData.Initialized -= UpdateMaterials;
        }

        private void Initialize() {
            PaintedMaskRenderTexture =
                CreateRenderTexture(
                    maskRenderTextureSize,
                    RenderTextureFormat.ARGB32);

            paintedMeshObjectRenderer = paintedMeshObject.gameObject.GetComponent<MeshRenderer>();
            resultMeshObjectRenderer = resultMeshObject.gameObject.GetComponent<MeshRenderer>();
        }

        private RenderTexture CreateRenderTexture(
            int size,
            RenderTextureFormat textureFormat) {
            // Square, with no depth buffer and with random write enabled.
            return new RenderTexture(
                       size,
                       size,
                       0,
                       textureFormat) {
                       enableRandomWrite = true
                   };
        }

        public void Clear() {
            // Clears the stains on the paint data, then refreshes so the result mesh shows the
            // cleared mask.
            paintData.TryClearStainsTextures();
            UpdateMaterials();
        }

        public void UpdateMaterials() {
            // Skips the refresh until Initialize has cached the renderers, because a call before
            // Start would find no renderer.
            if (paintedMeshObjectRenderer == null) {
                return;
            }

            Texture paintedMaskTexture =
                paintedMeshObjectRenderer.material.GetTexture(
                    StainMaskMap);
            Texture paintedMaskNormalTexture =
                paintedMeshObjectRenderer.material.GetTexture(
                    StainMaskNormalMap);

            // Without a stain mask, the render texture keeps its previous contents, while the flow
            // map below is still set.
            if (paintedMaskTexture != null) {
                Graphics.Blit(
                    paintedMaskTexture,
                    PaintedMaskRenderTexture);
            }

            // The result mesh uses the stain normal map as its flow map and the copied mask as its
            // height blend map.
            resultMeshObjectRenderer.material.SetTexture(
                FlowMap,
                paintedMaskNormalTexture);
            resultMeshObjectRenderer.material.SetTexture(
                HeightBlendMap,
                PaintedMaskRenderTexture);
        }
    }
}
