/*
 * Drives the pan's two skinned meshes, a liquid layer and the rolled omelette. Init gives each
 * renderer its own copy of the shared mesh, so the per-vertex colors and uv2 written by
 * RefreshByOriginalProduct change only this pan. Roll counters are 1-based and select entries in
 * the state lists, and Animator.Update(0) applies each Play immediately so that state lengths can
 * be read at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    public sealed class TamagoyakiFryingVisuals : MonoBehaviour
    {
        [SerializeField] private Animator rollAnimator;
        [SerializeField] private List<string> rollAnimationStates;

        [SerializeField] private Animator liquidAnimator;
        [SerializeField] private List<string> liquidAnimationStates;
        [SerializeField] private string defaultLiquidAnimationState;

        [SerializeField] private SkinnedMeshRenderer liquidSkinnedMeshRenderer;
        [SerializeField] private SkinnedMeshRenderer rollSkinnedMeshRenderer;

        private Color[] rollMeshColors;
        private Color[] liquidMeshColors;

        private Vector2[] rollMeshUv2;
        private Vector2[] liquidMeshUv2;

        /// <summary>
        /// Must run before RefreshByOriginalProduct, because the blend buffers are allocated here
        /// and sized to each copied mesh's vertex count.
        /// </summary>
        public void Init()
        {
            rollSkinnedMeshRenderer.sharedMesh = Instantiate(rollSkinnedMeshRenderer.sharedMesh);

            liquidSkinnedMeshRenderer.sharedMesh = Instantiate(liquidSkinnedMeshRenderer.sharedMesh);

            rollMeshUv2 = new Vector2[rollSkinnedMeshRenderer.sharedMesh.vertexCount];
            rollMeshColors = new Color[rollMeshUv2.Length];

            liquidMeshUv2 = new Vector2[liquidSkinnedMeshRenderer.sharedMesh.vertexCount];
            liquidMeshColors = new Color[liquidMeshUv2.Length];
        }

        /// <summary>
        /// Only the liquid layer is shown until the first roll activates the roll mesh.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            liquidSkinnedMeshRenderer.gameObject.SetActive(true);
            rollSkinnedMeshRenderer.gameObject.SetActive(false);
        }

        public void Hide()
        {
            liquidSkinnedMeshRenderer.gameObject.SetActive(false);
            rollSkinnedMeshRenderer.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Roll 1 plays the first entry of both state lists. The waits use the new states' lengths,
        /// so the callback fires when the roll clip ends and the liquid is hidden when its clip
        /// ends.
        /// </summary>
        public void VisualizeRoll(int rollCounter, Action finishedCallback)
        {
            PlayRollAnimation(rollCounter, instantComplete: false);

            liquidAnimator.Play(liquidAnimationStates[rollCounter - 1]);
            liquidAnimator.Update(0.0f);

            Game.Coroutines.StartWaitForSeconds(finishedCallback, rollAnimator.GetCurrentAnimatorStateInfo(0).length);
            Game.Coroutines.StartWaitForSeconds(() => { liquidSkinnedMeshRenderer.enabled = false; },
                liquidAnimator.GetCurrentAnimatorStateInfo(0).length);
        }

        public void PlayRollAnimation(int rollCounter, bool instantComplete)
        {
            rollSkinnedMeshRenderer.gameObject.SetActive(true);

            // Layer -1 lets the animator pick the layer. A normalized time of 1 jumps straight to
            // the final pose, and 0 plays from the start.
            rollAnimator.Play(rollAnimationStates[rollCounter - 1], -1, instantComplete ? 1.0f : 0.0f);
            rollAnimator.Update(0.0f);
        }

        public void SetLiquidActive(bool active)
        {
            liquidSkinnedMeshRenderer.enabled = active;
        }

        public void SetLiquidDefaultStage()
        {
            liquidAnimator.Play(defaultLiquidAnimationState);
            liquidAnimator.Update(0.0f);
        }

        /// <summary>
        /// Uses the first thermal area's visual step percent and next blend index to blend both
        /// buffers, then writes them to the copied meshes.
        /// </summary>
        public void RefreshByOriginalProduct(ProductPartStats productPartStats)
        {
            var percent =
                productPartStats.thermalGoodness.Areas[0].GetVisualStepPercent(out int nextBlendable);

            BlendablePart.BlendTexturesToTarget(liquidMeshColors, liquidMeshUv2, percent, nextBlendable);
            liquidSkinnedMeshRenderer.sharedMesh.colors = liquidMeshColors;
            liquidSkinnedMeshRenderer.sharedMesh.uv2 = liquidMeshUv2;

            BlendablePart.BlendTexturesToTarget(rollMeshColors, rollMeshUv2, percent, nextBlendable);
            rollSkinnedMeshRenderer.sharedMesh.uv2 = rollMeshUv2;
            rollSkinnedMeshRenderer.sharedMesh.colors = rollMeshColors;
        }
    }
}
