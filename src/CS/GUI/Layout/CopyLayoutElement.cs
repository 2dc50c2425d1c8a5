/*
 * Reports the layout sizes of a component on another GameObject as this object's own layout sizes,
 * so Unity's layout system can size this object to match. Each size property reads the
 * ILayoutElement found on the target, adds a per-axis offset to the min and preferred values, and
 * then optionally clamps them; flexible values pass through unchanged. The target is resolved when
 * the component is enabled. When the target is a Graphic, a dirty-layout callback is registered so
 * that the target's layout changes mark this object for rebuild. Every dirtying path goes through
 * SetDirty, which does nothing while the component is inactive.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI.Layout
{
    [ExecuteInEditMode]
    [ExecuteAlways]
    public class CopyLayoutElement : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [Tooltip("Targeted object should have a component implementing ILayoutElement interface.")]
        [SerializeField]
        private GameObject copiedFrom;

        [Tooltip("Automatically dirty this element if target GameObject is a Graphic and it changes layout.")]
        [SerializeField]
        private bool refreshOnDirtyGraphic = true;

        /// <summary>
        /// Returned as layoutPriority; when several ILayoutElement components sit on one object,
        /// Unity uses the highest-priority one that reports a non-negative value.
        /// </summary>
        [SerializeField]
        private int priority = 1;

        [SerializeField]
        private float minWidthOffset;
        [SerializeField]
        private float preferredWidthOffset;

        [SerializeField]
        private float minHeightOffset;
        [SerializeField]
        private float preferredHeightOffset;

        [SerializeField]
        private bool clampWidth;
        /// <summary>
        /// Used only when clampWidth is set: x is the lower bound and y the upper bound passed to
        /// Mathf.Clamp.
        /// </summary>
        [ShowWhen(nameof(clampWidth))]
        [SerializeField]
        private Vector2 widthClampRange;

        [SerializeField]
        private bool clampHeight;
        [ShowWhen(nameof(clampHeight))]
        [SerializeField]
        private Vector2 heightClampRange;

        private ILayoutElement source;
        private Graphic subscribedGraphic;

        private float previousMinWidth;
        private float previousPreferredWidth;
        private float previousMinHeight;
        private float previousPreferredHeight;

        /// <summary>
        /// With no resolved source this reads -1, which GetProperty keeps as -1 before clamping.
        /// Example: a source minWidth of 80 with offset 10 gives 90; with clamping on and range (0,
        /// 85) the result is 85.
        /// </summary>
        public float minWidth => ProcessWidth(GetProperty(source?.minWidth ?? -1, minWidthOffset));
        public float preferredWidth => ProcessWidth(GetProperty(source?.preferredWidth ?? -1, preferredWidthOffset));
        /// <summary>
        /// Flexible sizes are copied as they are, with no offset or clamp, and fall back to 0
        /// without a source.
        /// </summary>
        public float flexibleWidth => source?.flexibleWidth ?? 0;
        public float minHeight => ProcessHeight(GetProperty(source?.minHeight ?? -1, minHeightOffset));
        public float preferredHeight => ProcessHeight(GetProperty(source?.preferredHeight ?? -1, preferredHeightOffset));
        public float flexibleHeight => source?.flexibleHeight ?? 0;
        public int layoutPriority => priority;

        protected override void OnEnable()
        {
            base.OnEnable();
            // The target and its callback are resolved again on each enable, since OnDisable drops
            // the subscription.
            RefreshSource();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Drops the Graphic callback so that a disabled element is not dirtied by its target.
            UnsubscribeGraphic();
        }

        private void UnsubscribeGraphic()
        {
            if (subscribedGraphic != null)
            {
                subscribedGraphic.UnregisterDirtyLayoutCallback(OnGraphicDirtyLayout);
                subscribedGraphic = null;
            }
        }

        public void SetDirty()
        {
            // Return function in disabled state to avoid layout rebuild
            if (!IsActive())
            {
                return;
            }

            // Marks this object's RectTransform so the layout system queries the size properties
            // again on the next rebuild.
            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }

        private float ProcessWidth(float value)
        {
            return GetClamped(value, clampWidth, widthClampRange);
        }

        private float ProcessHeight(float value)
        {
            return GetClamped(value, clampHeight, heightClampRange);
        }

        /// <summary>
        /// Clamping applies after the offset and also to the -1 unset value. With clamping on and a
        /// lower bound of 50, a missing source reports 50 instead of -1.
        /// </summary>
        private float GetClamped(float value, bool clamp, Vector2 clampRange)
        {
            if (!clamp)
            {
                return value;
            }

            return Mathf.Clamp(value, clampRange.x, clampRange.y);
        }

        /// <summary>
        /// Negative inputs mean no value in Unity layout, so they stay -1 and the offset is not
        /// added. Otherwise the offset shifts the value, e.g. 100 with offset -20 gives 80.
        /// </summary>
        private float GetProperty(float property, float offset)
        {
            if (property < 0)
            {
                return -1;
            }

            return property + offset;
        }

        private void RefreshSource()
        {
            UnsubscribeGraphic();
            if (copiedFrom != null)
            {
                // Takes the ILayoutElement that GetComponent returns on the target, or null if
                // there is none.
                source = copiedFrom.GetComponent<ILayoutElement>();
            }
            else
            {
                source = null;
            }

            if (refreshOnDirtyGraphic)
            {
                // Only Graphic-based sources offer the dirty-layout callback; other ILayoutElement
                // sources are read on demand but do not trigger rebuilds by themselves.
                if (source is Graphic graphic)
                {
                    subscribedGraphic = graphic;
                    graphic.RegisterDirtyLayoutCallback(OnGraphicDirtyLayout);
                }
            }

            SetDirty();
        }

        private void OnGraphicDirtyLayout()
        {
            SetDirty();
        }

        /// <summary>
        /// Nothing is computed ahead of time; the size properties read the source each time they
        /// are queried.
        /// </summary>
        public void CalculateLayoutInputHorizontal() { }

        public void CalculateLayoutInputVertical() { }

        /// <summary>
        /// As an ILayoutGroup this is called while layout is applied; it requests another rebuild
        /// of this object so the copied sizes are read again.
        /// </summary>
        public void SetLayoutHorizontal()
        {
            SetDirty();
        }

        public void SetLayoutVertical()
        {
            SetDirty();
        }
    }
}
