/*
 * Shows a sauce fill inside a bemar. A volume fraction controls whether the mesh renderer is
 * visible and sets its local Z position between two serialized heights. SetColor tints the
 * renderer's material.
 */
using DG.Tweening;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class BemarInsideSauceController : MonoBehaviour, IColoredBemarInside
    {
        [SerializeField]
        private MeshRenderer bemarInsideMeshRenderer;

        [SerializeField]
        private float maxHeight;
        
        [SerializeField]
        private float minHeight;
        
        public void SetActiveVisual(float normalizedVolume)
        {
            if (normalizedVolume > 0f)
            {
                var position = bemarInsideMeshRenderer.transform.localPosition;
                // Mathf.Lerp clamps the fraction to 0..1, so any volume above 1 stays at
                // maxHeight; with min 0, max 0.2 and volume 0.5 the Z is 0.1.
                var finalPositionY = Mathf.Lerp(minHeight, maxHeight, normalizedVolume);

                bemarInsideMeshRenderer.enabled = true;
                bemarInsideMeshRenderer.transform.localPosition = position.With(z: finalPositionY);
            }
            else
            {
                bemarInsideMeshRenderer.enabled = false;
            }
        }

        public void SetColor(Color color)
        {
            // Accessing .material gives this renderer its own material instance, so the tint does
            // not spread to other renderers that share the material.
            bemarInsideMeshRenderer.material.SetColor("_Color", color);
        }
    }
}
