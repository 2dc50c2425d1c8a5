/*
 * Owns a square heightmap render texture that the rice mesh material samples as _HeightBlendMap,
 * and a properties checker that measures coverage from that texture. Awake creates the texture
 * first, builds the checker on it, clears both and binds the texture to the material. Any
 * painting, whether through AddRiceBlobToSurface, the spreading tool or SetDirty, must mark the
 * checker dirty so coverage is recomputed. The class also clamps positions to an active area given
 * in local XZ, toggles clickable rice blob spots, and saves or loads the heightmap as raw bytes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class NoriRiceSurface : MonoBehaviour
    {
        [SerializeField] private NoriRiceSurfaceBrush riceBlobPaintBrush;
        [SerializeField] private int heightmapRTResolution;
        [SerializeField] private List<RiceBlobVisualSetup> riceBlobVisualSetups;
        [SerializeField] private SkinnedMeshRenderer riceSkinnedMeshRenderer;
        /// <summary>
        /// The rect's x axis maps to local x and its y axis maps to local z. The clamp, the center
        /// lookup and the gizmo all read it this way.
        /// </summary>
        [SerializeField] private Rect activeAreaRect;
        [SerializeField] private PropertiesCheckerConfigData propertiesCheckerConfigData;

        public IReadOnlyList<RiceBlobVisualSetup> RiceBlobVisualSetups => riceBlobVisualSetups;
        public SkinnedMeshRenderer SurfaceSkinnedMeshRenderer => riceSkinnedMeshRenderer;
        public RenderTexture HeightmapRT { get; private set; }
        public NoriRiceSurfacePropertiesChecker PropertiesChecker { get; private set; }

        /// <summary>
        /// Paints into the given surface's heightmap and marks that surface's checker dirty.
        /// </summary>
        public void AddRiceBlobToSurface(NoriRiceSurface riceSurface, Vector3 position, Quaternion rotation)
        {
            // The brush must be posed first, because DrawMeshOnRT reads the brush transform when
            // it fills its material. This surface's brush can paint into another surface, and only
            // that surface's checker is marked dirty.
            riceBlobPaintBrush.transform.SetPositionAndRotation(position, rotation);
            riceBlobPaintBrush.DrawMeshOnRT(riceSurface.SurfaceSkinnedMeshRenderer, riceSurface.HeightmapRT);
            riceSurface.PropertiesChecker.SetDirty();
        }

        public Vector3 ClampWorldPositionXZToActiveArea(Vector3 worldPosition)
        {
            // Only x and z are clamped in local space, and y passes through. For example, with x
            // in [-1,1] and z in [-0.5,0.5], local (3, 0.2, -2) becomes (1, 0.2, -0.5) before
            // converting back to world space.
            var localPosition = transform.InverseTransformPoint(worldPosition);
            localPosition.x = Mathf.Clamp(localPosition.x, activeAreaRect.xMin, activeAreaRect.xMax);
            localPosition.z = Mathf.Clamp(localPosition.z, activeAreaRect.yMin, activeAreaRect.yMax);

            return transform.TransformPoint(localPosition);
        }

        public Vector3 GetActiveAreaWorldCenterPosition()
        {
            // The rect center is used as local x and z, as in the clamp and gizmo.
            return transform.TransformPoint(new Vector3(activeAreaRect.center.x, 0.0f, activeAreaRect.center.y));
        }

        public void SetActiveRiceBlobSpot(int index)
        {
            // Any index outside the list, such as -1, hides every spot. The chosen spot is
            // activated before its outline is shown, and the others lose their outline before they
            // are deactivated.
            for (int i = 0; i < riceBlobVisualSetups.Count; i++)
            {
                if (i == index)
                {
                    riceBlobVisualSetups[i].SpotClickable.gameObject.SetActive(true);
                    riceBlobVisualSetups[i].SpotClickable.ShowOutline(true);
                }
                else
                {
                    riceBlobVisualSetups[i].SpotClickable.ShowOutline(false);
                    riceBlobVisualSetups[i].SpotClickable.gameObject.SetActive(false);
                }
            }
        }
        
        public void DeactivateAllRiceBlobSpots()
        {
            SetActiveRiceBlobSpot(-1);
        }

        public bool IsRiceSpreadEnoughToPutIngredients()
        {
            var riceConfiguration = Game.Configurations.Sushi.Rice;
            // Coverage is recalculated here, with a null argument, before the last ratio is read.
            // The ratio passes when it is at or above the first configured spreading threshold.
            PropertiesChecker.CalculateSurfaceCoveredRatio(null);
            return PropertiesChecker.LastCalculatedSurfaceCoverRatio >= riceConfiguration.RiceSpreadingThresholds[0];
        }

        public void Clear()
        {
            // Clearing the texture alone would leave the checker holding stale results, so both
            // are reset together.
            PaintManager.ClearRT(HeightmapRT);
            PropertiesChecker.Clear();
        }

        public byte[] SaveBinaryData()
        {
            // Width and height are stored with the raw bytes so that loading can rebuild a texture
            // of the matching size.
            return Utils.ObjectToByteArray(new BinarySaveData
            {
                heightmapRTWidth = HeightmapRT.width,
                heightmapRTHeight = HeightmapRT.height,
                heightmapRTRawData = PaintManager.GetTextureData(HeightmapRT),
            });
        }

        public void LoadBinaryData(byte[] data)
        {
            var binarySaveData = Utils.ByteArrayToObject<BinarySaveData>(data);
            // LoadRawTextureData needs the byte count to fit this texture's size and format. The
            // temporary texture exists only to get the bytes onto the GPU.
            var texture2D = new Texture2D(binarySaveData.heightmapRTWidth, binarySaveData.heightmapRTHeight);
            texture2D.LoadRawTextureData(binarySaveData.heightmapRTRawData);
            texture2D.Apply();

            PaintManager.ClearRT(HeightmapRT);
            // Blit stretches the loaded image to fill HeightmapRT if the saved size differs from
            // the current resolution. Nothing here marks the checker dirty after a load.
            Graphics.Blit(texture2D, HeightmapRT);

            Destroy(texture2D);
        }

        private void Awake()
        {
            // The heightmap must exist before the checker is built, because the checker receives
            // it. Clear then needs both of them.
            HeightmapRT = CreateRenderTexture(heightmapRTResolution, RenderTextureFormat.ARGB32);
            PropertiesChecker = new NoriRiceSurfacePropertiesChecker(propertiesCheckerConfigData.SurfaceMaskTexture,
                                                                     propertiesCheckerConfigData.MaskTextureMask,
                                                                     HeightmapRT,
                                                                     propertiesCheckerConfigData.HeightmapRTMask,
                                                                     propertiesCheckerConfigData.CountSetPixelsCS);
            Clear();
            UpdateMaterialHeightmapRT();
        }

        private void OnDestroy()
        {
            // The null-conditional call covers a component that is destroyed before its Awake has
            // created the checker.
            PropertiesChecker?.Dispose();
        }

        private RenderTexture CreateRenderTexture(int size, RenderTextureFormat textureFormat)
        {
            return new RenderTexture(size, size, 0, textureFormat)
            {
                enableRandomWrite = true,
            };
        }

        private void UpdateMaterialHeightmapRT()
        {
            // Renderer.material gives this renderer its own material instance, so other renderers
            // that share the asset do not get this heightmap.
            riceSkinnedMeshRenderer.material.SetTexture("_HeightBlendMap", HeightmapRT);
        }

        private void OnDrawGizmos()
        {
            // Drawing in local space uses the same rect mapping as the clamp: a box 0.05 tall at
            // local y 0. The gizmo matrix is restored afterwards so other gizmos are unaffected.
            var cachedGizmosMatrix = Gizmos.matrix;

            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(new Vector3(activeAreaRect.center.x, 0.0f, activeAreaRect.center.y),
                                new Vector3(activeAreaRect.size.x, 0.05f, activeAreaRect.size.y));
            
            Gizmos.matrix = cachedGizmosMatrix;
        }

        public void SetDirty()
        {
            // Used by callers that write into HeightmapRT directly, so that the next coverage
            // query recalculates.
            PropertiesChecker.SetDirty();
        }

        [Serializable]
        public class RiceBlobVisualSetup
        {
            [SerializeField] private Transform brushTransformSetup;
            [SerializeField] private Clickable spotClickable;

            public Transform BrushTransformSetup => brushTransformSetup;
            public Clickable SpotClickable => spotClickable;
        }

        [Serializable]
        private class BinarySaveData
        {
            public int heightmapRTWidth;
            public int heightmapRTHeight;
            public byte[] heightmapRTRawData;
        }

        [Serializable]
        private class PropertiesCheckerConfigData
        {
            [SerializeField] private ComputeShader countSetPixelsCS;
            [SerializeField] private Texture2D surfaceMaskTexture;
            [SerializeField] private Vector4 maskTextureMask;
            [SerializeField] private Vector4 heightmapRTMask;

            public ComputeShader CountSetPixelsCS => countSetPixelsCS;
            public Texture2D SurfaceMaskTexture => surfaceMaskTexture;
            public Vector4 MaskTextureMask => maskTextureMask;
            public Vector4 HeightmapRTMask => heightmapRTMask;
        }
    }
}
