/*
 * Fades and slides a UI element into view. Prepare makes it invisible, and PlayEntry then tweens
 * it back to full opacity while moving it into place from 15 units above. The fade goes through
 * the CanvasGroup when one is assigned, otherwise through the alpha of the Graphic's color.
 */
namespace Shelter.GUI.DaySummary.Earnings
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    using LanleTix;

    public class GUIAnimatedEntryElement : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private Graphic graphic;

        public RectTransform RectTransform => (RectTransform)this.transform;

        private void Reset()
        {
            this.canvasGroup = GetComponent<CanvasGroup>();
            this.graphic = GetComponent<Graphic>();
        }

        [ContextMenu("Prepare")]
        public void Prepare()
        {
            if (this.canvasGroup != null)
            {
                this.canvasGroup.alpha = 0;
            }
            else
            {
                this.graphic.color = this.graphic.color.With(a: 0);
            }
        }

        public void PlayEntry(float time = 0.3f)
        {
            // From(true) makes the offset relative, so the element starts 15 units above its
            // current local position and ends where it was. SetUpdate with true keeps the tween
            // running while Time.timeScale is zero.
            this.RectTransform.DOLocalMove(new Vector3(0, 15, 0), time).From(true).SetUpdate(UpdateType.Normal, true);

            if (this.canvasGroup != null)
            {
                this.canvasGroup.DOFade(1, time).SetUpdate(UpdateType.Normal, true);
            }
            else if (this.graphic != null)
            {
                this.graphic.DOFade(1, time).SetUpdate(UpdateType.Normal, true);
            }
        }

        [ContextMenu("Play")]
        private void Play()
        {
            PlayEntry();
        }
    }
}
