/*
 * Plays the mixing animation that matches the blob's current setup, taking the clip at
 * CurrentSetupIndex in mixingClips.
 */
using System.Collections.Generic;
using Shelter;
using UnityEngine;

namespace Sushi
{
    public class SushiRiceBlob : MonoBehaviour
    {
        [SerializeField] private BlobProductPart blobProductPart;
        [SerializeField] private SimpleAnimator simpleAnimator;
        [SerializeField] private List<AnimationClip> mixingClips;

        public int CurrentBlobSetupIndex => blobProductPart.CurrentSetupIndex;

        public void PlayMixing()
        {
            var clip = GetCurrentClip();

            if (clip != null)
            {
                simpleAnimator.Play(clip);
            }
        }

        private AnimationClip GetCurrentClip()
        {
            // With three clips, any setup index of 3 or more yields null, and PlayMixing then
            // plays nothing.
            if (mixingClips.Count > blobProductPart.CurrentSetupIndex)
            {
                return mixingClips[blobProductPart.CurrentSetupIndex];
            }

            return null;
        }
    }
}
