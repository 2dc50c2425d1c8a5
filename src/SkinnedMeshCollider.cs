/*
 * Keeps a MeshCollider matching a skinned mesh's current pose. Each frame it destroys the
 * previously baked Mesh, bakes a new one from the SkinnedMeshRenderer and assigns it as the
 * collider's shared mesh.
 */
using UnityEngine;

public class SkinnedMeshCollider : MonoBehaviour
{
	private SkinnedMeshRenderer smr;

	private MeshCollider mc;

	private Mesh m;

	private void Start()
	{
		smr = GetComponent<SkinnedMeshRenderer>();
		mc = GetComponent<MeshCollider>();
		if (mc == null)
		{
			mc = base.gameObject.AddComponent<MeshCollider>();
		}
	}

	private void Update()
	{
		if (m != null)
		{
			Object.DestroyImmediate(m);
		}
		m = new Mesh();
		smr.BakeMesh(m);
		mc.sharedMesh = m;
	}
}
