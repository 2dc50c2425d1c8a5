/*
 * Merges all cream components of one kind into a single mesh and spawns a combined cream object to
 * hold it. CombineMeshes filters the list by type and bakes each component's mesh, with its
 * local-to-world matrix, into one new mesh. It passes that mesh to InstantiateCombinedCream along
 * with a copy of the first component's material, that component's parent, and its cream and shape
 * types. InstantiateCombinedCream fills in a configured template object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking.Cream
{
    public class CreamComponentsHelper
    {
        public ICombinedCreamComponent CombineMeshes<T>(List<ICreamComponent> creamComponentsCollection) where T : ICreamComponent
        {
            var creamComponents = creamComponentsCollection?.Where(value => value is T).ToList();

            var anyCreamComponent = creamComponents?.FirstOrDefault() as BaseCreamComponent;
            // A null or empty list, or one with no component of type T, yields null so the caller
            // can skip that kind.
            if (anyCreamComponent == null)
                return null;

            var material = anyCreamComponent.MeshRenderer?.material;
            var meshFilters = creamComponents?.Select(value => value.MeshFilter).ToArray();
            var combineInstances = new CombineInstance[meshFilters.Length];

            for (int i = 0; i < meshFilters.Length; i++)
            {
                combineInstances[i].mesh = meshFilters[i].sharedMesh;
                // Using the world matrix puts every vertex of the result in world space.
                combineInstances[i].transform = meshFilters[i].transform.localToWorldMatrix;
            }

            // A new Material copies the first component's material, so each combined object gets
            // its own instance and every merged piece is drawn with that one material.
            return InstantiateCombinedCream(InstantiateCombinedMesh(combineInstances),
                new Material(material), anyCreamComponent.transform.parent,
                anyCreamComponent.CreamData.CreamDataDefinition.CreamType, anyCreamComponent.CreamShapeType);
        }

        public ICombinedCreamComponent InstantiateCombinedCream(Mesh mesh, Material material, Transform parent,
            CreamType baseCreamType, CreamShapeType baseCreamShapeType)
        {
            var combinedCreamComponent = Object.Instantiate(Game.Configurations.Baking.Common.BakingWhippedCreamsData.CombinedCreamObjectTemplate);

            combinedCreamComponent.MeshFilter.mesh = mesh;
            combinedCreamComponent.MeshRenderer.material = material;
            combinedCreamComponent.GameObject.transform.SetParent(parent);
            combinedCreamComponent.BaseCreamType = baseCreamType;
            combinedCreamComponent.BaseCreamShapeType = baseCreamShapeType;

            return combinedCreamComponent;
        }

        private Mesh InstantiateCombinedMesh(CombineInstance[] combineInstances)
        {
            Mesh mesh = new Mesh();
            // 32-bit indices lift the 65,535-vertex limit of the default 16-bit format, which a
            // merged set of strokes can exceed.
            mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            mesh.CombineMeshes(combineInstances);
            return mesh;
        }
    }
}
