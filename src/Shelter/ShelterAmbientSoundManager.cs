/*
 * Plays the configured ambient sound in 3D at this object's transform, after the set delay, each
 * time the object is enabled.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Shelter
{
	public class ShelterAmbientSoundManager : MonoBehaviour
	{
		[SerializeField] private string ambientSound;
		[SerializeField] private float ambientSoundDelay;
		
		private void OnEnable()
		{
			MasterAudio.PlaySound3DAtTransform(ambientSound, transform, delaySoundTime: ambientSoundDelay);
		}
	}
}
