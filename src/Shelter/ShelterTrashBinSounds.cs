/*
 * Plays the configured opened or closed sound at this object's position through MasterAudio;
 * neither private method is called from inside this class.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Shelter
{
    public class ShelterTrashBinSounds : MonoBehaviour
    {
        [SerializeField] private string openedSound;
        [SerializeField] private string closedSound;

        private void PlayOpenedSound()
        {
            MasterAudio.PlaySound3DAtTransformAndForget(openedSound, this.transform);
        }

        private void PlayClosedSound()
        {
            MasterAudio.PlaySound3DAtTransformAndForget(closedSound, this.transform);
        }
    }
}
