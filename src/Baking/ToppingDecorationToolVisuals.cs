/*
 * Shows a tool's content as a renderer whose Y scale follows the fill ratio and whose material is
 * looked up by topping ID in one of three configuration tables chosen in the inspector. Filling
 * tweens the scale with DOTween and swaps the material. Emptying at ratio zero snaps to the empty
 * scale and hides the renderer at once; with ID -1 and a non-zero ratio, the scale tweens down and
 * the renderer hides when the tween completes.
 */
using UnityEngine;
using DG.Tweening;

namespace Baking
{
    public class ToppingDecorationToolVisuals : MonoBehaviour
    {
        public enum MaterialSource
        {
            RenderData,
            DispenserData,
            DecorationData
        }

        [SerializeField] private ToppingDecorationTool targetToppingDecorationTool = null;
        [SerializeField] private Renderer toppingContentRenderer                   = null;
        [SerializeField] private float emptyContentLocalScaleY                     = 0.01f;
        [SerializeField] private float fullContentLocalScaleY                      = 1.0f;
        [SerializeField] private MaterialSource materialSource                     = MaterialSource.DecorationData;

        /// <summary>
        /// For example, ratio 0.5 with full scale 1 tweens Y to 0.5 over the given seconds.
        /// </summary>
        public void UpdateVisualsByToppingType(int toppingID, float weightRatio, float secondsDuration)
        {
            // This empty branch acts only when the renderer's GameObject is active.
            if (toppingID == -1 || Mathf.Approximately(weightRatio, 0.0f))
            {
                if (toppingContentRenderer != null && toppingContentRenderer.gameObject.activeSelf)
                {
                    SetToppingContentRendererEnabled(true);
                    // A zero ratio applies immediately; the remaining case, ID -1 with some ratio,
                    // animates down.
                    if (Mathf.Approximately(weightRatio, 0.0f))
                    {
                        var targetScale = toppingContentRenderer.transform.localScale;
                        targetScale.y = emptyContentLocalScaleY;
                        toppingContentRenderer.transform.localScale = targetScale;
                        // A null material lookup leaves the current material in place.
                        UpdateMaterials(toppingID);
                        DisableContentRenderer();
                    }
                    else
                    {
                        // The renderer is disabled only once the shrink tween completes.
                        toppingContentRenderer.transform.DOScaleY(emptyContentLocalScaleY, secondsDuration).OnComplete(DisableContentRenderer);
                    }
                }
            }
            else if (weightRatio > 0.0f)
            {
                SetToppingContentRendererEnabled(true);
                toppingContentRenderer?.transform.DOScaleY(weightRatio * fullContentLocalScaleY, secondsDuration);
                UpdateMaterials(toppingID);
            }
        }

        private void UpdateMaterials(int toppingID)
        {
            if (toppingContentRenderer == null)
                return;

            Material material = FindToppingMaterialDataByType(toppingID);
            if (material != null)
            {
                // Assigns the configured material asset itself rather than an instance copy.
                toppingContentRenderer.sharedMaterial = material;
            }
        }

        private Material FindToppingMaterialDataByType(int toppingID)
        {
            switch(materialSource)
            {
                case MaterialSource.RenderData:
                    return Game.Configurations.Baking.LooseProducts.FindLooseProductRenderData(toppingID)?.RenderPropertiesMaterial;
                case MaterialSource.DispenserData:
                    return Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(toppingID)?.ToppingDispenserMaterial;
                case MaterialSource.DecorationData:
                // Unknown sources fall back to the decoration table.
                default:
                    return Game.Configurations.Baking.LooseProducts.FindLooseProductDecorationData(toppingID)?.ToppingToolMaterial;
            };
        }

        private void DisableContentRenderer()
        {
            SetToppingContentRendererEnabled(false);
        }

        private void SetToppingContentRendererEnabled(bool enabled)
        {
            if(toppingContentRenderer != null)
                toppingContentRenderer.enabled = enabled;
        }
    }
}
