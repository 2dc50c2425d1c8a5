/*
 * A virtual cursor moved by the strategy input axes in anchored UI space and kept inside the UI
 * resolution. Each frame it passes its screen position to a fake canvas pointer so that UI
 * raycasts happen under it. Init must run first: it supplies the resolution getter, the optional
 * lock and the pointer. Without a resolution getter the cursor does not move, but the pointer
 * still updates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class WorldSpaceVirtualCursor : GUIVirtualCursor
    {
        [SerializeField] private Transform cursorImageTransform = default;

        public bool screenSpace;

        public virtual void Init(GraphicRaycaster raycaster, Func<Vector2> resolutionGetter, Func<bool> lockCondition = null, bool fake = false)
        {
            this.resolutionGetter = resolutionGetter;
            this.lockCondition = lockCondition;
            pointer = new FakeCanvasPointer(raycaster);

            // A fake cursor hides its image while its pointer keeps working.
            cursorImageTransform.gameObject.SetActive(!fake);
        }

        public override Vector2 GetPositionOnScreen()
        {
            // In screen space the transform position is treated as pixels; otherwise it is
            // projected through the main camera.
            return screenSpace ? transform.position : Camera.main.WorldToScreenPoint(transform.position);
        }
        protected override void Start()
        {
            rekt = GetComponent<RectTransform>();
        }

        protected override void Update()
        {
            // A true lock condition freezes both movement and pointer updates.
            if (lockCondition != null && lockCondition())
                return;

            if (resolutionGetter != null)
            {
                Vector2 newPos = rekt.anchoredPosition;
                newPos += CustomSensitivityMultiplier * new Vector2(Game.Input.StrategyHorizontal.GetAxis(false, ""), Game.Input.StrategyVertical.GetAxis(false, ""));

                // x runs from 0 rightward and y downward as negative values, 30 units short of
                // each far edge: at 1920x1080, x stays in 0 to 1890 and y in -1050 to 0.
                newPos.x = Mathf.Clamp(newPos.x, 0, resolutionGetter().x - 30);
                newPos.y = Mathf.Clamp(newPos.y, -resolutionGetter().y + 30, 0);
                rekt.anchoredPosition = newPos;
            }

            // The pointer exists only after Init, hence the null check.
            pointer?.Update(GetPositionOnScreen());
        }

        public override void ShowAtCenter()
        {
            Show();
            ResetToCenter();
        }

        public void ResetToCenter()
        {
            // Centre is half the resolution, with y negated: 1920x1080 gives (960, -540).
            if (resolutionGetter != null)
                rekt.anchoredPosition = new Vector2(resolutionGetter().x / 2, -resolutionGetter().y / 2);
            else
                rekt.anchoredPosition = new Vector2(0, 0);
        }

        public void SetPosition(Vector3 position)
        {
            // This sets the world position directly; the next Update clamps it in anchored space
            // if a resolution getter is set.
            transform.position = position;
        }
    }
}
