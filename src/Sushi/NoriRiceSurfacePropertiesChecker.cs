/*
 * Measures how much of a heightmap render texture is covered, as a share of what a fixed mask
 * texture covers, by running the compute kernel "Main" over a texture and a channel mask vector
 * and reading back one integer, which the code divides by the texture's pixel count. The
 * constructor runs the kernel once on the mask texture and reads it back at once to fix the
 * baseline ratio. CalculateSurfaceCoveredRatio dispatches the same kernel on the heightmap and
 * schedules OnReadComplete for the next frame; that step reads the count, rescales it against the
 * baseline and calls every queued callback. Frame numbers stored by SetDirty and by each request
 * decide whether the cached ratio can be handed out without another dispatch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    public class NoriRiceSurfacePropertiesChecker : IDisposable
    {
        private const string KERNEL_NAME = "Main";
        private const string INPUT_TEXTURE_WIDTH_PROPERTY_NAME = "InputTextureWidth";
        private const string INPUT_TEXTURE_HEIGHT_PROPERTY_NAME = "InputTextureHeight";
        private const string MASK_TEXTURE_PROPERTY_NAME = "Target";
        private const string COLOR_MASK_VECTOR_PROPERTY_NAME = "ColorMaskVector";
        private const string OUTPUT_DATA_PROPERTY_NAME = "Output";
        
        /// <summary>
        /// Render texture measured on each request; it is not released by Dispose.
        /// </summary>
        private readonly RenderTexture heightmapRT;
        private readonly Vector4 heightmapRTMask;
        private readonly ComputeShader computeShader;
        
        private readonly ComputeBuffer maskTextureResultCB;
        private readonly ComputeBuffer HeightmapRTResultCB;
        /// <summary>
        /// One-element array reused by every GetResult call, so read-backs do not allocate.
        /// </summary>
        private readonly int[] cachedArray = new int[1];
        /// <summary>
        /// Created once in the constructor so each request passes the same delegate to the
        /// next-frame scheduler.
        /// </summary>
        private readonly System.Action onReadCompletedAction;
        
        private readonly List<System.Action<float>> onCompleteExternalCallbacks = new List<System.Action<float>>();
        private readonly ComputeShaderKernelData countSetPixelsKernelData = new ComputeShaderKernelData();

        public float LastCalculatedSurfaceCoverRatio { get; private set; }
        
        private readonly float maskTextureCoverRatio;
        
        /// <summary>
        /// Frame of the last SetDirty; a cached ratio is reused only if a request came after this
        /// frame.
        /// </summary>
        private int dirtySetFrame;
        /// <summary>
        /// Frame of the last dispatch on the heightmap; it also blocks a second dispatch within one
        /// frame.
        /// </summary>
        private int lastRequestFrame;
        
        public NoriRiceSurfacePropertiesChecker(Texture maskTexture, Vector4 maskTextureMask,
            RenderTexture heightmapRT, Vector4 heightmapRTMask,
            ComputeShader computeShader)
        {
            this.heightmapRT = heightmapRT;
            this.heightmapRTMask = heightmapRTMask;
            this.computeShader = computeShader;
            
            maskTextureResultCB = new ComputeBuffer(1, sizeof(int));
            HeightmapRTResultCB = new ComputeBuffer(1, sizeof(int));
            
            // The buffer read follows straight after the dispatch, so this read waits for the GPU;
            // it happens once, in the constructor.
            DispatchForSetup(maskTexture, maskTextureMask, maskTextureResultCB);

            var result = GetResult(maskTextureResultCB);
            // Example: a 512×512 mask with a count of 65536 gives a baseline ratio of 0.25.
            maskTextureCoverRatio = (float) result / (maskTexture.width * maskTexture.height);
            
            onReadCompletedAction = OnReadComplete;
        }
        
        public void Clear()
        {
            // With both frames at zero the cache test fails (0 > 0 is false), so the next request
            // always dispatches.
            lastRequestFrame = 0;
            LastCalculatedSurfaceCoverRatio = 0;
            dirtySetFrame = 0;
        }

        public void SetDirty()
        {
            dirtySetFrame = Time.frameCount;
        }

        public void CalculateSurfaceCoveredRatio(System.Action<float> callback = null)
        {
            // Example: SetDirty in frame 10 and a request in frame 12; a request in frame 13
            // passes (13 > 12 and 12 > 10) and gets the cached ratio at once.
            if (Time.frameCount > lastRequestFrame && lastRequestFrame > dirtySetFrame)
            {
                callback?.Invoke(LastCalculatedSurfaceCoverRatio);
                return;
            }

            if (callback != null)
                onCompleteExternalCallbacks.Add(callback);
            
            // A second request in the same frame only queues its callback; the dispatch already
            // made in this frame serves it.
            if (lastRequestFrame >= Time.frameCount)
                return;
            
            lastRequestFrame = Time.frameCount;
            
            DispatchForSetup(heightmapRT, heightmapRTMask, HeightmapRTResultCB);
            Game.Coroutines.StartWaitForNextFrame(onReadCompletedAction);
        }
        
        private void OnReadComplete()
        {
            var currentResult = GetResult(HeightmapRTResultCB);
            var currentRatio = (float) currentResult / (heightmapRT.width * heightmapRT.height);
            
            // InverseLerp clamps to 0..1, so with a baseline of 0.25 a heightmap ratio of 0.1
            // gives 0.4, and anything at or above 0.25 gives 1; a baseline of 0 gives 0.
            var ratioInVisibleMask = Mathf.InverseLerp(0, maskTextureCoverRatio, currentRatio);
           
            LastCalculatedSurfaceCoverRatio = ratioInVisibleMask;

            // Copied and cleared before any callback runs. A callback that requests again during
            // this loop adds to the emptied list and is served by the next read-back.
            var callbacks = onCompleteExternalCallbacks.ToArray();
            onCompleteExternalCallbacks.Clear();

            foreach (var callback in callbacks)
                callback?.Invoke(ratioInVisibleMask);
        }
        
        private int GetResult(ComputeBuffer computeBuffer)
        {
            computeBuffer.GetData(cachedArray);
            return cachedArray[0];
        }
        
        private void DispatchForSetup(Texture checkingTexture, Vector4 maskVector, ComputeBuffer resultBuffer)
        {
            // Zeroes the single counter first, because the same buffer is reused for every
            // request.
            resultBuffer.SetData(new int[1]);
            
            countSetPixelsKernelData.UpdateBy(computeShader, KERNEL_NAME);
            countSetPixelsKernelData.SetInt(INPUT_TEXTURE_WIDTH_PROPERTY_NAME, checkingTexture.width);
            countSetPixelsKernelData.SetInt(INPUT_TEXTURE_HEIGHT_PROPERTY_NAME, checkingTexture.height);
            countSetPixelsKernelData.SetTexture(MASK_TEXTURE_PROPERTY_NAME, checkingTexture);
            countSetPixelsKernelData.SetBuffer(OUTPUT_DATA_PROPERTY_NAME, resultBuffer);
            countSetPixelsKernelData.SetVector(COLOR_MASK_VECTOR_PROPERTY_NAME, maskVector);
            countSetPixelsKernelData.Dispatch(checkingTexture.width, checkingTexture.height, 1);
            
        }

        /// <summary>
        /// Only the two result buffers are owned here; the textures and shader passed in stay with
        /// the caller.
        /// </summary>
        public void Dispose()
        {
            maskTextureResultCB?.Dispose();
            HeightmapRTResultCB?.Dispose();
        }
    }
}
