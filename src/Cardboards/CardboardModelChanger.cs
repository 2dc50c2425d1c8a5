/*
 * Swaps a cardboard's shape and look. The same mesh goes to the collider, the paintable collider
 * and the paintable mesh filter, which keeps what is drawn, hit and painted in step. The material
 * goes to the paintable renderer.
 */
using UnityEngine;

namespace Cardboards {
	public class CardboardModelChanger:MonoBehaviour {

		[Header("Collider Reference")]
		[SerializeField]
		private MeshCollider collider;

		[Header("Paintable Reference")]
		[SerializeField]
		private MeshCollider colliderPaintable;

		[SerializeField]
		private MeshFilter meshFilterPaintable;

		[SerializeField]
		private MeshRenderer meshRendererPaintable;

		public void SetCardboardModel (Mesh mesh,Material material) {
			collider.sharedMesh = mesh;
			colliderPaintable.sharedMesh = mesh;
			meshFilterPaintable.mesh = mesh;
			meshRendererPaintable.material = material;
		}

	}
}
