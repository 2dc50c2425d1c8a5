/*
 * Picks the mesh for the serialized mood and, from the context menu, applies it through the model
 * changer together with the shared material.
 */
using UnityEngine;

namespace Cardboards {
	public class CardboardMoodController:MonoBehaviour {
		private enum CardboardMood {
			bad, neutral, ok
		}

		[SerializeField]
		private CardboardModelChanger modelChanger;


		[SerializeField]
		private Material material;

		[SerializeField]
		private Mesh meshBad;

		[SerializeField]
		private Mesh meshNeutral;

		[SerializeField]
		private Mesh meshOk;
		[SerializeField]
		private CardboardMood mood;

		[ContextMenu("SetOldManForTest")]
		private void ChangeModel () {
			modelChanger.SetCardboardModel(GetMeshByMood (),material);
		}

		private Mesh GetMeshByMood () {
			switch (mood) {
				case CardboardMood.bad: return meshBad;
				case CardboardMood.neutral: return meshNeutral;
				case CardboardMood.ok: return meshOk;
				// Returns null for a mood value outside the three cases, and that null is then
				// passed on as the model's mesh.
				default: return null;
			}
		}

	}
}
