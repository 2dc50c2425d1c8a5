/*
 * Measures on the GPU how much of the pizza base is covered by cheese and by sauce. Start creates
 * three square float render textures, with the base mask camera drawing into the first, plus a
 * compute buffer holding one two-float entry per thread group. UpdateRenderTextures copies the
 * cheese camera's content and the painted sauce mask into the other two textures. Process binds
 * all three textures and the buffer and dispatches the kernel; a coroutine then reads the buffer
 * into outputData a frame later and invokes the callback. CheeseRatio and SauceRatio average the x
 * and y components of that data, so they reflect the last completed read.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;

namespace Pizza
{
    public class PizzaIngredientsCoveringController : MonoBehaviour
    {
        private const string KERNEL_NAME = "Main";
        private const string INPUT_TEXTURE_RESOLUTION_PROPERTY_NAME = "InputTexturesResolution";
        private const string BASE_MASK_PROPERTY_NAME = "BaseMask";
        private const string CHEESE_MASK_PROPERTY_NAME = "CheeseMask";
        private const string SAUCE_MASK_PROPERTY_NAME = "SauceMask";
        private const string OUTPUT_DATA_PROPERTY_NAME = "Output";

        [SerializeField] 
        private Camera baseMaskCamera;
        [SerializeField] 
        private ComputeShader pizzaIngredientsCoveringShader;
        [SerializeField] 
        private int maskRenderTextureSize;

        [SerializeField, ReadOnly]
        private RenderTexture baseMaskRenderTexture;
        public RenderTexture BaseMaskRenderTexture { get => baseMaskRenderTexture; private set => baseMaskRenderTexture = value; }

        [SerializeField, ReadOnly]
        private RenderTexture cheeseMaskRenderTexture;
        public RenderTexture CheeseMaskRenderTexture { get => cheeseMaskRenderTexture; private set => cheeseMaskRenderTexture = value; }

        [SerializeField, ReadOnly]
        private RenderTexture sauceMaskRenderTexture;
        public RenderTexture SauceMaskRenderTexture { get => sauceMaskRenderTexture; private set => sauceMaskRenderTexture = value; }

        [SerializeField] 
        private PizzaCheeseCameraController pizzaCheeseCameraController;
        [SerializeField] 
        private PizzaSauceController pizzaSauceController;

        private int shaderKernelIndex;
        private ComputeBuffer computeBuffer;

        private Coroutine getDataFromBufferCorutine;
        private Vector2[] outputData;

        /// <summary>
        /// Sums x over entries that are not both zero, then divides by the number of entries with x
        /// above zero, or by 1 when there are none. For example, {(0.9,0),(0.7,0.5),(0,0)} gives
        /// 1.6 / 2 = 0.8. Needs outputData, which Start allocates.
        /// </summary>
        public float CheeseRatio
        {
            get
            {
                var coveredData = outputData.Where(value => value.sqrMagnitude > 0);
                int coveredCount = coveredData.Count(value => value.x > 0);
                return coveredData.Sum(value => value.x) / (Mathf.Approximately(coveredCount, 0) ? 1f : coveredCount);
            }
        }
        /// <summary>
        /// Same as CheeseRatio but on the y component; the example data gives 0.5 / 1 = 0.5.
        /// </summary>
        public float SauceRatio
        {
            get
            {
                var coveredData = outputData.Where(value => value.sqrMagnitude > 0);
                int coveredCount = coveredData.Count(value => value.y > 0);
                return coveredData.Sum(value => value.y) / (Mathf.Approximately(coveredCount, 0) ? 1f : coveredCount);
            }
        }
        /// <summary>
        /// Rounds up to whole groups of 64: size 512 gives 8, and size 500 gives (500 + 63) / 64 =
        /// 8. The buffer and outputData both use this count.
        /// </summary>
        public int NumberOfThreadGroups => (maskRenderTextureSize + 63) / 64;

        private void Start()
        {
            BaseMaskRenderTexture = CreateRenderTexture(maskRenderTextureSize, RenderTextureFormat.ARGBFloat);
            CheeseMaskRenderTexture = CreateRenderTexture(maskRenderTextureSize, RenderTextureFormat.ARGBFloat);
            SauceMaskRenderTexture = CreateRenderTexture(maskRenderTextureSize, RenderTextureFormat.ARGBFloat);

            baseMaskCamera.targetTexture = baseMaskRenderTexture;

            shaderKernelIndex  = pizzaIngredientsCoveringShader.FindKernel(KERNEL_NAME);
            // The stride of two floats matches one Vector2 in outputData.
            computeBuffer = new ComputeBuffer(NumberOfThreadGroups, sizeof(float) * 2);
            outputData = new Vector2[NumberOfThreadGroups];
        }

        private RenderTexture CreateRenderTexture(int size, RenderTextureFormat textureFormat)
        {
            // enableRandomWrite lets compute shaders bind the texture as a random-access target.
            return new RenderTexture(size, size, 0, textureFormat) { enableRandomWrite = true };
        }

        public void UpdateRenderTextures()
        {
            // Blit copies the sources, so the kernel reads the masks as they were at this call.
            Graphics.Blit(pizzaCheeseCameraController.ContentRenderTexture, CheeseMaskRenderTexture);
            Graphics.Blit(pizzaSauceController.PaintedMaskRenderTexture, SauceMaskRenderTexture);
        }

        public void Process(Action onGetDataProcessComplete = null)
        {
            pizzaIngredientsCoveringShader.SetInt(INPUT_TEXTURE_RESOLUTION_PROPERTY_NAME, maskRenderTextureSize);
            pizzaIngredientsCoveringShader.SetTexture(shaderKernelIndex, BASE_MASK_PROPERTY_NAME, BaseMaskRenderTexture);
            pizzaIngredientsCoveringShader.SetTexture(shaderKernelIndex, CHEESE_MASK_PROPERTY_NAME, CheeseMaskRenderTexture);
            pizzaIngredientsCoveringShader.SetTexture(shaderKernelIndex, SAUCE_MASK_PROPERTY_NAME, SauceMaskRenderTexture);
            pizzaIngredientsCoveringShader.SetBuffer(shaderKernelIndex, OUTPUT_DATA_PROPERTY_NAME, computeBuffer);
            pizzaIngredientsCoveringShader.Dispatch(shaderKernelIndex, NumberOfThreadGroups, 1, 1);

            // While a read is pending, later calls still dispatch but start no new read, so their
            // callbacks are never invoked.
            if (getDataFromBufferCorutine == null)
            {
                getDataFromBufferCorutine = StartCoroutine(GetData(onGetDataProcessComplete));
            }
        }

        private IEnumerator GetData(Action onGetDataProcessComplete = null)
        {
            // Waits one frame after the dispatch; ComputeBuffer.GetData then blocks until the GPU
            // data is available.
            yield return null;

            computeBuffer.GetData(outputData);

            StopCoroutine(getDataFromBufferCorutine);
            // Clearing the field lets the next Process start a new read.
            getDataFromBufferCorutine = null;

            onGetDataProcessComplete?.Invoke();
        }

        private void OnDestroy()
        {
            // Releases the GPU buffer together with the component.
            if (computeBuffer != null)
            {
                computeBuffer.Release();
            }
        }
    }
}
