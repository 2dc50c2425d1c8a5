/*
 * A single tooltip display shared by triggers. While a trigger is current, the display follows
 * GetPosition plus an offset each frame, and after a delay it reveals its content with that
 * trigger's key. Subclasses supply the position and any post-move adjustment. TriggerOff clears
 * only if its caller is the current trigger, so a late exit from an old trigger cannot hide a
 * newer one.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class TooltipAgent : MonoBehaviour
    {
        [SerializeField] protected GameObject contentParent;
        [SerializeField] private Text label;

        private float timeSinceTriggerEnter = 0;

        protected float showTimeThreshold = 0.5f;

        public Vector3 positionOffset;
        public TooltipTrigger Current { get; protected set; }

        public virtual Vector3 GetPosition()
        {
            return Vector3.zero;
        }

        protected virtual void AfterPositionUpdate() { }

        protected void Update()
        {
            if (Current == null)
                return;

            transform.position = GetPosition();
            // The offset is applied in local space after the world position is set.
            transform.localPosition += positionOffset;

            // Unscaled time keeps the delay running when Time.timeScale is zero.
            timeSinceTriggerEnter += Time.unscaledDeltaTime;

            AfterPositionUpdate();

            // Once past 0.5 seconds, Show runs on every frame and rewrites the label each time.
            if (timeSinceTriggerEnter > showTimeThreshold)
            {
                Show();
            }
        }

        protected virtual void Show()
        {
            contentParent.SetActive(true);

            // An auto-localized label takes the raw key, while a plain Text gets the translated
            // string.
            if (label is AutoLocalizedText)
            {
                (label as AutoLocalizedText).text = Current.localizationId;
            }
            else
            {
                label.text = Localization.Get(Current.localizationId);
            }
        }
        protected virtual void Hide()
        {
            contentParent.SetActive(false);
        }

        public void TriggerOn(TooltipTrigger tt)
        {
            // Re-entering the same trigger does not restart the delay.
            if (Current != tt)
            {
                timeSinceTriggerEnter = 0;
                Current = tt;
            }
        }
        public void TriggerOff(TooltipTrigger tt)
        {
            if (Current == tt)
            {
                Current = null;

                Hide();
                timeSinceTriggerEnter = 0;

            }
        }
    }
}
