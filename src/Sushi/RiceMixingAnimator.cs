/*
 * Positions a rice blob and plays the spoon mixing animation sized to the blob's current setup.
 * Callers fetch the tool parent, which also scales and orients the spoon. They run
 * EnsureRiceInPosition and PlayMixAnimation as coroutines, the latter finishing when the spoon
 * animator stops.
 */
using System.Collections;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class RiceMixingAnimator : MonoBehaviour
    {
        [Header("Spoon setup")]
        [SerializeField]
        private Shelter.SimpleAnimator spoonAnimator = null;
        [SerializeField]
        private AnimationClip spoonAnimationClip = null;
        [SerializeField]
        private Transform mixingToolParent = null;
        [SerializeField]
        private Transform scaledSpoonParent = null;
        /// <summary>
        /// Uniform spoon scale per blob setup index; an index past the end of the list leaves the
        /// previous scale in place.
        /// </summary>
        [SerializeField]
        private System.Collections.Generic.List<float> spoonAnimationScaleForBlobSetups = null;

        [Header("Rice starting position")]
        [SerializeField]
        private Transform ricePosition = null;
        [SerializeField]
        private float moveSpeed = 0;
        [SerializeField]
        private float rotateSpeed = 0;

        public Transform GetMixingToolParent(SushiRiceBlob riceBlob)
        {
            UpdateSpoonAnimationScaleForBlob(riceBlob);
            // The spoon's scaled parent takes the blob's world rotation so the animation plays
            // aligned with the blob.
            scaledSpoonParent.rotation = riceBlob.transform.rotation;
            
            return mixingToolParent;
        }

        private void UpdateSpoonAnimationScaleForBlob(SushiRiceBlob riceBlob)
        {
            if (spoonAnimationScaleForBlobSetups.Count > riceBlob.CurrentBlobSetupIndex)
            {
                float scale = spoonAnimationScaleForBlobSetups[riceBlob.CurrentBlobSetupIndex];
                scaledSpoonParent.localScale = new Vector3(scale, scale, scale);
            }
        }

        public IEnumerator PlayMixAnimation(SushiRiceBlob riceBlob)
        {
            yield return RunAnimation(riceBlob);
        }

        IEnumerator RunAnimation(SushiRiceBlob riceBlob)
        {
            UpdateSpoonAnimationScaleForBlob(riceBlob);

            riceBlob.PlayMixing();
            spoonAnimator.Play(spoonAnimationClip); // we don't want to manipulate speed, blend, loop options, or anything like that.

            while (spoonAnimator.IsPlaying) { yield return null; }
        }

        public IEnumerator EnsureRiceInPosition(SushiRiceBlob riceBlob)
        {
            Transform target = riceBlob.transform;

            // FromToRotation turns the blob's up axis onto the target's up by the shortest arc,
            // applied on top of the current rotation, so the blob is made upright without an added
            // spin about its own axis.
            Quaternion targetRot = (Quaternion.FromToRotation(target.up, ricePosition.up) * target.rotation);
            Vector3 targetPos = ricePosition.position;

            yield return Utils.MoveTransform(target, targetPos, targetRot, moveSpeed, rotateSpeed);
        }
    }
}
