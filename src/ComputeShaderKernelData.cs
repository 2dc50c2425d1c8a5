/*
 * Binds one compute shader kernel, caches its id and its declared thread group size, and wraps the
 * calls used to feed and launch it. UpdateBy must run before any other member, because every
 * setter and dispatch reads the stored shader and kernel id. Scalar and vector setters act on the
 * shader as a whole, while textures and buffers are bound to this kernel only. Dispatch converts a
 * total work size into thread group counts, DispatchDirectSize takes group counts as given, and
 * DispatchIndirect reads them from a buffer.
 */
using UnityEngine;

public class ComputeShaderKernelData
{
    private ComputeShader targetComputeShader;
    private string kernelName;
    private int kernelId;
    private Vector3Int threadGroupSizes;

    public void UpdateBy(ComputeShader computeShader, string kernelName)
    {
        this.targetComputeShader = computeShader;
        this.kernelName          = kernelName;
        this.kernelId            = computeShader.FindKernel(kernelName);
        // Thread group sizes are read once here, so switching to another kernel needs a new
        // UpdateBy call.
        this.threadGroupSizes    = GetKernelThreadGroupSizes();
    }

    public void SetInt(string name, int value)
    {
        targetComputeShader.SetInt(name, value);
    }

    public void SetInt(string name, uint value)
    {
        // The cast is unchecked, so values above int.MaxValue arrive as negative ints.
        targetComputeShader.SetInt(name, (int)value);
    }

    public void SetFloat(string name, float value)
    {
        targetComputeShader.SetFloat(name, value);
    }

    public void SetBool(string name, bool value)
    {
        targetComputeShader.SetBool(name, value);
    }

    public void SetVector(string name, Vector4 vector)
    {
        targetComputeShader.SetVector(name, vector);
    }

    public void SetVector(string name, Vector3Int vector)
    {
        // A Vector3Int is passed through SetInts as three separate ints.
        targetComputeShader.SetInts(name, new int[] { vector.x, vector.y, vector.z });
    }

    public void SetTexture(string name, Texture value)
    {
        targetComputeShader.SetTexture(kernelId, name, value);
    }

    public void SetBuffer(string name, ComputeBuffer value)
    {
        targetComputeShader.SetBuffer(kernelId, name, value);
    }

    public void Dispatch(uint sizeX, uint sizeY, uint sizeZ)
    {
        Dispatch((int)sizeX, (int)sizeY, (int)sizeZ);
    }

    public void Dispatch(int sizeX, int sizeY, int sizeZ)
    {
        // Rounds up so a partial group still covers the tail. For example, 100 items with a group
        // size of 64 give 1.5625, rounded up to 2 groups. That launches 128 threads, 28 of them
        // past the end of the data.
        var threadGroupX = Mathf.CeilToInt(sizeX / (float)threadGroupSizes.x);
        var threadGroupY = Mathf.CeilToInt(sizeY / (float)threadGroupSizes.y);
        var threadGroupZ = Mathf.CeilToInt(sizeZ / (float)threadGroupSizes.z);

        targetComputeShader.Dispatch(kernelId, threadGroupX, threadGroupY, threadGroupZ);
    }

    public void DispatchDirectSize(int sizeX, int sizeY, int sizeZ)
    {
        // The arguments are thread group counts, not item counts, and are not divided by the
        // kernel's group size.
        targetComputeShader.Dispatch(kernelId, sizeX, sizeY, sizeZ);
    }

    public void DispatchIndirect(ComputeBuffer dispatchSizeCB)
    {
        targetComputeShader.DispatchIndirect(kernelId, dispatchSizeCB);
    }

    private Vector3Int GetKernelThreadGroupSizes()
    {
        uint threadGroupSizeX, threadGroupSizeY, threadGroupSizeZ;
        targetComputeShader.GetKernelThreadGroupSizes(kernelId, out threadGroupSizeX, out threadGroupSizeY, out threadGroupSizeZ);

        return new Vector3Int((int)threadGroupSizeX, (int)threadGroupSizeY, (int)threadGroupSizeZ);
    }
}
