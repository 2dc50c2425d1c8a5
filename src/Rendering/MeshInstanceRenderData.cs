/*
 * Holds one batch of instances that share a mesh and material, as parallel arrays indexed by
 * instance: local matrix, local position, scale and collision radius. The arrays start at 128
 * entries and double when full, capped at 1023, the most Graphics.DrawMeshInstanced accepts per
 * call; any instance beyond the cap is dropped. World matrices are only sized here, and the
 * renderer fills them each frame.
 */
using System;
using UnityEngine;

namespace Rendering
{
    public class MeshInstanceRenderData
    {
        public Matrix4x4[] LocalMatrices => localMatrices;
        public Matrix4x4[] WorldMatrices => worldMatrices;
        public Vector3[] LocalPositions => meshLocalPositions;
        public Vector3[] Scales => meshScales;
        public float[] MeshRadiuses => meshRadiuses;
        public int InstancesCount { get; private set; }
        public Mesh Mesh { get; protected set; }
        public Material Material { get; protected set; }

        private Matrix4x4[] localMatrices;
        private Matrix4x4[] worldMatrices;
        private Vector3[] meshLocalPositions;
        private Vector3[] meshScales;
        private float[] meshRadiuses;

        private const int MAX_INSTANCES_COUNT = 1023;
        private const int INITIAL_MATRIX_ARRAY_LENGTH = 128;

        public MeshInstanceRenderData()
        {
            localMatrices = new Matrix4x4[INITIAL_MATRIX_ARRAY_LENGTH];
            worldMatrices = new Matrix4x4[INITIAL_MATRIX_ARRAY_LENGTH];
            meshLocalPositions = new Vector3[INITIAL_MATRIX_ARRAY_LENGTH];
            meshScales = new Vector3[INITIAL_MATRIX_ARRAY_LENGTH];
            meshRadiuses = new float[INITIAL_MATRIX_ARRAY_LENGTH];
        }

        public void SetData(Mesh mesh, Material material)
        {
            Mesh = mesh;
            Material = material;
        }

        public void AddInstance(Vector3 localPosition, Vector3 scale, Matrix4x4 localMatrix, float meshRadius)
        {
            // Instances beyond the cap are ignored without any notice.
            if(InstancesCount >= MAX_INSTANCES_COUNT) return;

            if(InstancesCount >= LocalMatrices.Length)
            {
                //Expand:
                ResizeArray(ref worldMatrices, worldMatrices.Length * 2);
                ResizeArray(ref localMatrices, localMatrices.Length * 2);
                ResizeArray(ref meshLocalPositions, meshLocalPositions.Length * 2);
                ResizeArray(ref meshScales, meshScales.Length * 2);
                ResizeArray(ref meshRadiuses, meshRadiuses.Length * 2);
            }

            localMatrices[InstancesCount] = localMatrix;
            meshLocalPositions[InstancesCount] = localPosition;
            meshScales[InstancesCount] = scale;
            meshRadiuses[InstancesCount] = meshRadius;

            // InstancesCount counts the valid leading entries; entries past it are not drawn or
            // tested.
            InstancesCount++;
        }

        private void ResizeArray<T>(ref T[] arrayToResize, int preferredNewSize)
        {
            // The new length is double the current one, clamped to the cap, giving 128, 256, 512
            // and then 1023.
            Array.Resize(ref arrayToResize, Mathf.Clamp(arrayToResize.Length * 2, 0, MAX_INSTANCES_COUNT));
        }
    }
}
