/*
 * On destruction, passes the stored mesh to the callback if one is set, then clears the mesh
 * field.
 */
using System;
using UnityEngine;

namespace DranoRia.MuffinSlicer
{
	public class TSCallbackOnDestroy : MonoBehaviour
	{
		public Mesh mesh;
		public Action<Mesh> callWithMeshOnDestroy;

		void OnDestroy ()
		{
			if (callWithMeshOnDestroy != null) {
				callWithMeshOnDestroy (mesh);
				mesh = null;
			}
		}
	}
}
