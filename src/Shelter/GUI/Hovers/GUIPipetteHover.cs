using CS.GUI;
using UnityEngine;

namespace Shelter.GUI.Hovers
{
    /// <summary>
    /// Container hover for a pipette. Shown alone when the pipette itself is hovered, or added
    /// under another hover (ShowAdditive) while the pipette is held over something, with a
    /// separator and without its own name header.
    /// </summary>
    public class GUIPipetteHover : ContainerHover
    {
        [SerializeField] protected GameObject separator = null;
        [SerializeField] protected GameObject nameLayout = null;

        private Transform additiveTarget;
        private Vector3 defaultLocalPosition;
        private readonly Vector3[] targetCorners = new Vector3[4];
        private readonly Vector3[] ownCorners = new Vector3[4];

        public bool IsAdditive { get; private set; }

        private void Awake()
        {
            defaultLocalPosition = transform.localPosition;
        }

        public void Show(Pipette pipette)
        {
            IsAdditive = false;
            additiveTarget = null;
            transform.localPosition = defaultLocalPosition;
            TrySetSeparatorActivity(false);
            TrySetNameLayoutActivity(true);
            Show((Container)pipette);
        }

        /// <summary>
        /// Shows the pipette's content under the hover whose transform is given. A target that is
        /// not a UI rect (a hovered world object) leaves the panel at its own place in the window.
        /// </summary>
        public void ShowAdditive(Pipette pipette, Transform target)
        {
            IsAdditive = true;
            additiveTarget = target;
            transform.localPosition = defaultLocalPosition;
            TrySetSeparatorActivity(true);
            TrySetNameLayoutActivity(false);
            Show((Container)pipette);
            FollowAdditiveTarget();
        }

        protected virtual void TrySetSeparatorActivity(bool desiredValue)
        {
            if (separator != null)
            {
                separator.SetActive(desiredValue);
            }
        }

        protected virtual void TrySetNameLayoutActivity(bool desiredValue)
        {
            if (nameLayout != null)
            {
                nameLayout.SetActive(desiredValue);
            }
        }

        /// <summary>
        /// Added under another hover, the panel lives as long as that hover: the hover window
        /// hides every panel at once, so the pointer leaving the pipette does not hide the window;
        /// Update hides this panel alone once the target hover is gone.
        /// </summary>
        protected override bool ShouldHideHover()
        {
            if (IsAdditive)
            {
                return false;
            }
            return base.ShouldHideHover();
        }

        protected override void Update()
        {
            base.Update();

            if (IsAdditive && (additiveTarget == null || !additiveTarget.gameObject.activeInHierarchy))
            {
                Hide();
            }
        }

        private void LateUpdate()
        {
            if (IsAdditive)
            {
                FollowAdditiveTarget();
            }
        }

        /// <summary>
        /// Puts the top-left corner of this panel on the bottom-left corner of the target hover.
        /// </summary>
        private void FollowAdditiveTarget()
        {
            RectTransform targetRect = additiveTarget as RectTransform;
            RectTransform ownRect = transform as RectTransform;
            if (targetRect == null || ownRect == null)
            {
                return;
            }

            targetRect.GetWorldCorners(targetCorners);
            ownRect.GetWorldCorners(ownCorners);
            transform.position += targetCorners[0] - ownCorners[1];
        }

        public override void Hide()
        {
            base.Hide();

            if (!GameManager.Paused)
            {
                IsAdditive = false;
                additiveTarget = null;
            }
        }
    }
}
