/*
 * Routes joystick and gamepad hints in the recipe menu to one focused handler, and lets a
 * prioritized handler take precedence until its focus ends. On every Update under joystick
 * control, it also lets the creation view poll its window-wide shortcuts.
 */
using UnityEngine;

namespace CS.GUI.RecipeMenu
{
    public class GUIRecipeMenuHintsController : GUICustomMenuHintsControllerBase
    {
        [SerializeField]
        private GUIRecipeMenuCreationView genericJoystickHintsHandler;

        /// <summary>
        /// Set only by OnFocused with isPrioritized true; while it is non-null, DisplayTargetHint
        /// ignores target.
        /// </summary>
        private IRecipeMenuHintsHandler prioritizedTarget;

        protected override void Update()
        {
            base.Update();

            if (Game.Input.JoystickControl)
            {
                genericJoystickHintsHandler.ShowGenericJoystickHints(customPrefab, customParent);
            }
        }

        protected override void DisplayTargetHint()
        {
            if (prioritizedTarget != null)
            {
                prioritizedTarget.HandleGamepad(customPrefab, customParent);
            }
            else
            {
                target?.HandleGamepad(customPrefab, customParent);
            }
        }

        public override void OnFocused(IRecipeMenuHintsHandler target)
        {
            OnFocused(target, false);
        }

        /// <summary>
        /// Stores the handler in one of two slots. A prioritized focus leaves target untouched.
        /// </summary>
        public void OnFocused(IRecipeMenuHintsHandler target, bool isPrioritized = false)
        {

            if (!isPrioritized)
            {
                this.target = target;
            }
            else
            {
                prioritizedTarget = target;
            }
        }

        /// <summary>
        /// Clears each slot that holds this handler, so a handler held in both slots frees both;
        /// any other handler leaves them as they are.
        /// </summary>
        public override void OnFocusEnded(IRecipeMenuHintsHandler target)
        {
            if (this.target == target)
            {
                this.target = null;
            }

            if (prioritizedTarget == target)
            {
                prioritizedTarget = null;
            }
        }
    }
}
