using UnityEngine;

namespace Shelter.EnvironmentScene
{
	public class EnvironmentSceneBounds : MonoBehaviour
	{
		public Bounds Bounds
		{
			get
			{
				// Bounds is a struct, so this edits a copy and the serialized local bounds stay
				// unchanged. The result is offset by the transform position and scaled by the local
				// scale.
				var newBounds = bounds;
				newBounds.center += transform.position;
				newBounds.size = Vector3.Scale(newBounds.size, transform.localScale);
				
				return newBounds;
			}
		}
		
		[SerializeField]
		private Bounds bounds;

		private void OnDrawGizmosSelected()
		{
			Gizmos.DrawWireCube(Bounds.center, Bounds.size);
		}
	}
}
