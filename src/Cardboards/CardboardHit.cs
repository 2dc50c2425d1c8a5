/*
 * Plays MasterAudio hit sounds for a cardboard. Collisions with objects lacking a KnifeBetter
 * component play the default hit. OnKnifeHit moves the given knife by an offset and plays the
 * knife sound.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Cardboards {
	public class CardboardHit : MonoBehaviour {
		
		public void OnKnifeHit (Vector3 Offset, GameObject Knife)
		{
			Knife.transform.position += Offset;
			MasterAudio.PlaySound("SFX_CutoutKnifeHit");
		}
		
	
		public void OnDefaultHit () {
			MasterAudio.PlaySound("SFX_CutoutDefaultHit");
		}

		private void OnCollisionEnter (Collision collision) {
			if ( collision.gameObject.GetComponent<KnifeBetter>() == null ) {
				OnDefaultHit();
			}
		}
	}
}
