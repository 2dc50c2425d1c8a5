/*
 * Editor gizmo that draws the attached mesh's bounds as a solid cube while the object is selected.
 * The MeshFilter lookup is cached on first use.
 */
using UnityEngine;

namespace CS.MessageSystem.Editor
{
	internal class DrawMeshFilterBounds : MonoBehaviour
	{
		private MeshFilter meshFilter;

		private MeshFilter MeshFilter
		{
			get
			{
				if (meshFilter == null)
				{
					meshFilter = GetComponent<MeshFilter>();
				}
				return meshFilter;
			}
		}

		private void OnDrawGizmosSelected()
		{
			if (MeshFilter != null)
			{
				Bounds bounds = meshFilter.mesh.bounds;
				Gizmos.DrawCube(base.transform.position + bounds.center, bounds.size);
			}
		}
	}
}
