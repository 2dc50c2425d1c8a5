/*
 * Lays three projectors side by side so that together they cover a requested width. The left and
 * right projectors keep their fixed size, and the middle one is stretched between them.
 */
using UnityEngine;
using LanleTix;

namespace Sushi {
    public class SushiMakiCuttingProjector : MonoBehaviour {
        [SerializeField]
        private Projector leftProjector;
        [SerializeField]
        private Projector middleProjector;
        [SerializeField]
        private Projector rightProjector;

        private void Awake() {
            SetActive(false);
        }

        public void SetActive(bool value) {
            leftProjector.enabled = value;
            middleProjector.enabled = value;
            rightProjector.enabled = value;
        }

        /// <summary>
        /// orthographicSize times aspectRatio is half a projector's width. Example: end halves of
        /// 0.05, meters of 0.5 and a left x of 0 give a middle width of 0.3, a right x of 0.4 and a
        /// middle x of 0.2. If meters is below the two end widths, the middle collapses to zero.
        /// </summary>
        public void SetWidth(float meters) {
            float leftProjectorWidth = leftProjector.orthographicSize * leftProjector.aspectRatio;
            float rightProjectorWidth = rightProjector.orthographicSize * rightProjector.aspectRatio;
            float middleWidth = meters - 2f * (leftProjectorWidth + rightProjectorWidth);

            if (middleWidth < 0f) {
                middleWidth = 0f;
            }

            middleProjector.aspectRatio = middleWidth / (2f * middleProjector.orthographicSize);

            float middlePosition =
                leftProjector.transform.localPosition.x + leftProjectorWidth;
            rightProjector.transform.localPosition =
                rightProjector.transform.localPosition
                    .With(x: middlePosition + middleWidth + rightProjectorWidth);
            middleProjector.transform.localPosition =
                middleProjector.transform.localPosition
                    .With(x: (middlePosition + middlePosition + middleWidth) / 2);
        }
    }
}
