/*
 * Draws many copies of meshes without a GameObject for each, grouping them into one T batch per
 * mesh and material pair. AddRenderInstance converts a world pose into this object's local space
 * and stores it, so instances follow the transform. Each Update turns the stored local matrices
 * back into world matrices and issues one instanced draw per batch. The same stored positions and
 * radii answer a sphere overlap query in local space.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rendering
{
    public class MeshInstanceRenderer<T> : MonoBehaviour where T : MeshInstanceRenderData, new()
    {
        public IReadOnlyList<T> MeshInstanceRenderCollectionRead => MeshInstanceRenderCollection;

        private List<T> MeshInstanceRenderCollection { get; set; } = new List<T>();

        /// <summary>
        /// Replaces the batch list with the caller's list object, so later adds and Clear act on
        /// that shared list.
        /// </summary>
        public void SetMeshInstanceRenderDataCollection(List<T> meshInstanceRenderDataCollection)
        {
            MeshInstanceRenderCollection = meshInstanceRenderDataCollection;
        }

        public void AddRenderInstances(IReadOnlyList<T> meshInstanceRenderDataCollection)
        {
            MeshInstanceRenderCollection.AddRange(meshInstanceRenderDataCollection);
        }

        /// <summary>
        /// dataConstructor is used only when no batch matches the mesh and material yet; otherwise
        /// the instance joins the existing batch. Without a constructor, new T() is used.
        /// </summary>
        public void AddRenderInstance(Vector3 worldPosition, Quaternion worldRotation, Vector3 scale, 
            Mesh meshToUse, Material materialToUse, float collisionRadius, Func<T> dataConstructor = null)
        {
            var worldMatrixTemp = Matrix4x4.TRS(worldPosition, worldRotation, scale);
            // Stored relative to this transform, so moving or rotating the renderer carries its
            // instances along.
            var localMatrix = transform.worldToLocalMatrix * worldMatrixTemp;
            var localPosition = transform.InverseTransformPoint(worldPosition);

            T instanceRenderData = FindMeshInstanceRenderData(meshToUse, materialToUse);

            if (instanceRenderData == null)
            {
                //Necessary when changing resolution where shaders are being changed with new instances of materials using built in
                materialToUse.shader = Shader.Find(materialToUse.shader.name);

                instanceRenderData = dataConstructor != null ? dataConstructor.Invoke() : new T();

                instanceRenderData.SetData(meshToUse, materialToUse);
                MeshInstanceRenderCollection.Add(instanceRenderData);
            }

            instanceRenderData.AddInstance(localPosition, scale, localMatrix, collisionRadius);
        }

        /// <summary>
        /// Compares centre distance with the sum of the two radii in this transform's local space.
        /// Example: distance 0.7, radius 0.5 and instance radius 0.3 give 0.7 &lt; 0.8, a hit.
        /// hitMeshHeight is the largest bounds y-extent among the hits seen; with
        /// endOnFirstCollision it comes from the first hit.
        /// </summary>
        public bool IsSphereIntersectingWithAnyInstance(Vector3 worldPosition, float radius, out float hitMeshHeight, bool endOnFirstCollision = true)
        {
            hitMeshHeight = 0;
            var localWorldPosition = transform.InverseTransformPoint(worldPosition);

            bool result = false;

            foreach (var meshInstanceData in MeshInstanceRenderCollection)
            {
                for (int i = 0; i < meshInstanceData.InstancesCount; i++)
                {
                    var meshLocalPosition = meshInstanceData.LocalPositions[i];
                    var meshRadius = meshInstanceData.MeshRadiuses[i];
                 
                    if (Vector3.Distance(localWorldPosition, meshLocalPosition) < radius + meshRadius)
                    {
                        if(hitMeshHeight < meshInstanceData.Mesh.bounds.extents.y)
                        {
                            hitMeshHeight = meshInstanceData.Mesh.bounds.extents.y;
                        }
                        result = true;
                        if (endOnFirstCollision) return result;
                    }
                }
            }

            return result;
        }

        public void Clear()
        {
            MeshInstanceRenderCollection.Clear();
        }

        private T FindMeshInstanceRenderData(Mesh mesh, Material material)
        {
            foreach (var renderData in MeshInstanceRenderCollection)
            {
                // A batch matches only when it holds these same mesh and material objects.
                if (renderData.Mesh == mesh && renderData.Material == material) return renderData;
            }

            return null;
        }

        protected virtual void Update()
        {
            RenderInstances();
        }

        private void RenderInstances()
        {
            foreach (var meshInstanceRenderData in MeshInstanceRenderCollection)
            {
                RenderSingleMeshInstanceType(meshInstanceRenderData);
            }
        }

        private void RenderSingleMeshInstanceType(T toppingInstancesRenderData)
        {
            for (int i = 0; i < toppingInstancesRenderData.InstancesCount; i++)
            {
                // Recomputed every frame so the batch tracks the current transform.
                toppingInstancesRenderData.WorldMatrices[i] = transform.localToWorldMatrix * toppingInstancesRenderData.LocalMatrices[i];
            }

            // Draws submesh 0 only; the instances cast no shadows but do receive them.
            Graphics.DrawMeshInstanced(toppingInstancesRenderData.Mesh, 0, toppingInstancesRenderData.Material, toppingInstancesRenderData.WorldMatrices, toppingInstancesRenderData.InstancesCount,
                null, UnityEngine.Rendering.ShadowCastingMode.Off, true);
        }
    }
}
