/*
 * Shows and highlights the mesh pieces of a decoration tool that match the covering it holds. Each
 * serialized entry pairs a covering type and portion count with a set of mesh renderers.
 * UpdateVisuals picks the one entry matching both, hides every other entry's renderers and gives
 * the chosen renderers the covering's material. HighlightPortions and ClearHighlight act only on
 * that chosen entry by adding or removing cakeslice Outline components, so they do nothing until
 * UpdateVisuals has found a match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    public class CakeCoveringDecorationToolVisuals : MonoBehaviour
    {
        #region Fields

        [SerializeField] private float delayForSetupCovering = 1.5f;
        [SerializeField] private float delayForAnimationSetupCovering = 1.0f;
        [SerializeField] private Animator modelAnimator;

        /// <summary>
        /// UpdateVisuals takes the first entry whose type and portion count both match. A later
        /// entry with the same pair is never chosen and stays hidden.
        /// </summary>
        [SerializeField] private List<CoveringPortionVisualsData> portionVisualDataCollection;

        #endregion

        #region Properties

        /// <summary>
        /// Stays null until UpdateVisuals finds a match. It goes back to null when the covering is
        /// null or no entry matches, and the highlight methods then do nothing.
        /// </summary>
        private CoveringPortionVisualsData CurrentVisualsData { get; set; }

        #endregion

        #region Methods

        public void UpdateVisuals(CakeCoveringDefinitionInstance coveringDefinition, int portionCount)
        {
            if (coveringDefinition == null)
            {
                CurrentVisualsData = null;
            }
            else
            {
                // List.Find returns null when nothing matches, and the loop below then hides every
                // entry. For example, a covering with a portion count of 3 finds nothing when
                // entries exist only for 2 and 4.
                CurrentVisualsData = portionVisualDataCollection.Find((element) => element.CoveringType == coveringDefinition.CakeCoveringType && element.PortionCount == portionCount);
            }

            foreach (CoveringPortionVisualsData elem in portionVisualDataCollection)
            {
                // Outlines are cleared on every entry, not just the previous one, so a highlight
                // never carries over to a new covering.
                elem.ClearHighlights();
                elem.SetRenderersActiveState(elem == CurrentVisualsData);
                if (elem == CurrentVisualsData)
                {
                    // This sets sharedMaterial, so the renderers use the instance's material
                    // object itself rather than a copy per renderer.
                    elem.SetRenderersMaterial(coveringDefinition?.CakeCoveringMaterial);
                }
            }
        }

        public void HighlightPortions(int count)
        {
            CurrentVisualsData?.HighlightPortions(count);
        }

        public void ClearHighlight()
        {
            CurrentVisualsData?.ClearHighlights();
        }

        public void TriggerApplyAnimation()
        {
            // Fires the animator trigger named "Icing". modelAnimator has to be assigned.
            modelAnimator.SetTrigger("Icing");
        }

        #endregion

        #region Classes

        [Serializable]
        private class CoveringPortionVisualsData
        {
            #region Fields
            [SerializeField] private int portionCount;
            [SerializeField] private CakeCoveringType coveringType;
            [SerializeField] private List<MeshRenderer> portionMeshRenderers;

            #endregion

            #region Properties

            public int PortionCount => portionCount;
            public CakeCoveringType CoveringType => coveringType;
            public List<MeshRenderer> PortionMeshRenderers => portionMeshRenderers;

            #endregion

            #region Methods

            public void SetRenderersActiveState(bool state)
            {
                portionMeshRenderers.ForEach((element) => element.gameObject.SetActive(state));
            }

            public void SetRenderersMaterial(Material material)
            {
                portionMeshRenderers.ForEach((element) => element.sharedMaterial = material);
            }

            /// <summary>
            /// Outlines the first count renderers and strips outlines from the rest. With five
            /// renderers and count 2, indices 0 and 1 gain an outline and 2 to 4 lose theirs.
            /// Renderers already in the wanted state are left as they are. A count of 0 or less
            /// removes every outline.
            /// </summary>
            public void HighlightPortions(int count)
            {
                for (int i = 0; i < portionMeshRenderers.Count; i++)
                {
                    cakeslice.Outline outline = portionMeshRenderers[i].GetComponent<cakeslice.Outline>();

                    if (outline == null && i < count)
                    {
                        portionMeshRenderers[i].gameObject.AddComponent<cakeslice.Outline>();
                    }
                    else if (outline != null && i >= count)
                    {
                        // Removed at once, so GetComponent no longer returns this outline
                        // within the same frame.
                        UnityEngine.Object.DestroyImmediate(outline);
                    }
                }
            }

            public void ClearHighlights()
            {
                foreach (MeshRenderer meshRenderer in portionMeshRenderers)
                {
                    cakeslice.Outline outline = meshRenderer.GetComponent<cakeslice.Outline>();

                    if (outline != null)
                    {
                        UnityEngine.Object.DestroyImmediate(outline);
                    }
                }
            }

            #endregion
        }

        #endregion
    }
}
