/*
 * Puts a button or an axis behind one interface for the minigames. A wrapped button takes
 * priority, and a wrapper built with neither reports no press and a zero axis.
 */
using System;
using Rewired;

namespace Sushi.Minigames
{
    public class InputActionWrapper
    {
        private readonly InputButton inputButton;
        private readonly InputAxis inputAxis;
        private readonly AxisRange axisRange;

        public InputActionWrapper()
        {
        }

        public InputActionWrapper(InputButton inputButton)
        {
            this.inputButton = inputButton ?? throw new ArgumentNullException(nameof(inputButton));
        }

        public InputActionWrapper(InputAxis inputAxis, AxisRange axisRange)
        {
            this.inputAxis = inputAxis ?? throw new ArgumentNullException(nameof(inputAxis));
            this.axisRange = axisRange;
        }

        public bool GetButtonDown()
        {
            if (inputButton != null)
            {
                return inputButton.GetButtonDown();
            }
            
            // An axis reports a press through its configured axis range.
            return inputAxis?.GetButtonDown(axisRange) ?? false;
        }

        public float GetAxis()
        {
            if (inputButton != null)
            {
                // A held button reads as full axis 1; otherwise it reads 0.
                return inputButton.GetButton() ? 1 : 0;
            }
            
            return inputAxis?.GetAxis() ?? 0;
        }
    }
}
