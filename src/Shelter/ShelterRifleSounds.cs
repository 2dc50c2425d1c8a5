/*
 * Plays a 3D reload sound at this transform, choosing the clip sound when the parent rifle has the
 * Magazine upgrade and the single-round sound otherwise.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Shelter
{
    public class ShelterRifleSounds : MonoBehaviour
    {
        [SerializeField] private string ammoReloadSound;
        [SerializeField] private string clipReloadSound;

        private Rifle rifle;

        private void Awake()
        {
            rifle = GetComponentInParent<Rifle>();
        }


        /// <summary>
        /// Does nothing when no Rifle was found among the parents in Awake.
        /// </summary>
        private void ReloadSoundStart()
        {
            if (rifle == null)
            {
                return;
            }

            if (rifle.HasUpgrade(Rifle.Upgrade.Magazine))
            {
                MasterAudio.PlaySound3DAtTransform(clipReloadSound, transform);
            }
            else
            {
                MasterAudio.PlaySound3DAtTransform(ammoReloadSound, transform);
            }
        }
    }
}
