/*
 * A UI cursor moved by input axes, which turns its position into screen pixels and feeds it each
 * frame to a FakeCanvasPointer built from a GraphicRaycaster. Init creates that pointer and must
 * run before Update can drive it. Show called before Start keeps the cursor visible; otherwise
 * Start hides it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class GUIVirtualCursor : MonoBehaviour
    {
        /// <summary>
        /// The joystick multiplier (6 by default) is much larger than the mouse one (1), so stick
        /// axes move the cursor faster per frame.
        /// </summary>
        protected float CustomSensitivityMultiplier
        {
            get
            {
                if (Game.Input.JoystickControl)
                    return CustomJoypadSensitivityMultiplier;
                return CustomMouseSensitivityMultiplier;
            }
        }

        public bool IsShown
        {
            get { return gameObject.activeSelf; }
        }

        [SerializeField]
        protected RectTransform rekt;
        
        [SerializeField]
        protected float CustomMouseSensitivityMultiplier = 1f;
        [SerializeField]
        protected float CustomJoypadSensitivityMultiplier = 6f;

        protected FakeCanvasPointer pointer;

        protected Func<Vector2> resolutionGetter;
        protected Func<bool> lockCondition;

        /// <summary>
        /// Set by Show so that a later Start does not hide a cursor that was already shown.
        /// </summary>
        private bool shownBeforeStart;


        public virtual void Init(GraphicRaycaster raycaster, Func<bool> lockCondition = null)
        {
            this.lockCondition = lockCondition;
            
            pointer = new FakeCanvasPointer(raycaster);
        }

        /// <summary>
        /// Converts anchorMin to pixels, then scales anchoredPosition from reference height to
        /// screen height. Example: anchorMin (0,1) on a 1920x1080 screen with a reference height of
        /// 1080 maps (100,-50) to (100,1030).
        /// </summary>
        public virtual Vector2 GetPositionOnScreen()
        {
            return new Vector2(rekt.anchorMin.x * Screen.width, rekt.anchorMin.y * Screen.height) +
                   rekt.anchoredPosition * (Screen.height / GUIKitchen.Me.referenceHeight);
        }

        protected virtual void Start()
        {
            rekt = GetComponent<RectTransform>();

            if (!shownBeforeStart)
                Hide();
        }

        protected virtual void OnDisable()
        {
            // The null check covers a disable that happens before Init has created the pointer.
            pointer?.OnDisable();
        }

        protected virtual void Update()
        {
            // While the lock condition holds, the cursor neither moves nor updates the pointer.
            if (lockCondition != null && lockCondition())
                return;

            Vector2 pos = rekt.anchoredPosition;
            
            
            pos += (CustomSensitivityMultiplier) *
                   new Vector2(Game.Input.StrategyHorizontal.GetAxis(), Game.Input.StrategyVertical.GetAxis());

            // Keeps the cursor inside the canvas measured from the top-left, with y negative
            // downward and a 20-unit margin on the far edges.
            pos.x = Mathf.Clamp(pos.x, 0, GUIKitchen.Me.actualWidth - 20);
            pos.y = Mathf.Clamp(pos.y, -GUIKitchen.Me.referenceHeight + 20, 0);

            rekt.anchoredPosition = pos;
            
            pointer?.Update(GetPositionOnScreen());
        }

        public virtual void Hide()
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void Show()
        {
            // Show can run before Start, so rekt is fetched here if it is still missing.
            if (rekt == null)
            {
                rekt = GetComponent<RectTransform>();
            }

            shownBeforeStart = true;

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        public virtual void ShowAtCenter()
        {
            Show();
            
            // Centres the cursor in the actualWidth by referenceHeight area, using a negative y
            // for the top-left anchoring.
            rekt.anchoredPosition = new Vector2(GUIKitchen.Me.actualWidth / 2, -GUIKitchen.Me.referenceHeight / 2);
        }
    }
}
