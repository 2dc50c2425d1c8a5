/*
 * Asset describing one expected input, either a button press or a held direction, built from the
 * two minigame axes. GetActionName reports which action's name to show: the button's own action,
 * or, for a direction, the vertical or horizontal action chosen from the configured direction
 * vector. Recognizers read the same data to build their input wrappers.
 */
using System;
using Rewired;
using UnityEngine;

namespace Sushi.Minigames
{
    [CreateAssetMenu(fileName = "InputSequenceInputData", menuName = "Sushi/Input Sequence Input Data")]
    public class InputSequenceInputData : ScriptableObject
    {
        public enum InputType
        {
            Button,
            Direction
        }

        public enum InputAction
        {
            Unassigned,
            Axis2 = 3,
            Axis1 = 4
        }


        [Serializable]
        public class ButtonData
        {
            [SerializeField] private InputAction action;
            [SerializeField] private AxisRange axisRange;

            public InputAction Action => action;
            public AxisRange AxisRange => axisRange;
        }

        [Serializable]
        public class DirectionData
        {
            [SerializeField] private InputAction horizontalAction;
            [SerializeField] private InputAction verticalAction;
            [SerializeField] private Vector2 inputDirection;
            [SerializeField] private float requiredTime;

            public InputAction HorizontalAction => horizontalAction;
            public InputAction VerticalAction => verticalAction;
            public Vector2 InputDirection => inputDirection;
            public float RequiredTime => requiredTime;
        }

        [SerializeField] private InputType typeOfInput;
        [SerializeField] private ButtonData button;
        [SerializeField] private DirectionData direction;

        public InputType TypeOfInput => typeOfInput;
        public ButtonData Button => button;
        public DirectionData Direction => direction;

        /// <summary>
        /// Throws for an input type outside the enum.
        /// </summary>
        public string GetActionName()
        {
            switch (TypeOfInput)
            {
                case InputType.Button:
                    return GetActionName(Button.Action);
                case InputType.Direction:
                    var directionAction = GetDirectionAction();
                    return GetActionName(directionAction);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Unassigned, or any value other than the two axes, yields an empty name.
        /// </summary>
        private string GetActionName(InputAction inputAction)
        {
            switch (inputAction)
            {
                case InputAction.Axis2:
                    return Game.Input.MinigameAxis2.InputActionName;
                case InputAction.Axis1:
                    return Game.Input.MinigameAxis1.InputActionName;
            }

            return string.Empty;
        }

        /// <summary>
        /// The smallest dot product belongs to the cardinal direction opposite the dominant one; if
        /// that is up or down, the vertical action is used. Up (0,1) gives dotDown −1, the
        /// smallest, so vertical; right (1,0) gives dotLeft −1, so horizontal. Ties, such as an
        /// exact diagonal or a zero vector, fall through to horizontal.
        /// </summary>
        private InputAction GetDirectionAction()
        {
            var inputDirection = Direction.InputDirection;
            var dotUp = Vector2.Dot(inputDirection, Vector2.up);
            var dotDown = Vector2.Dot(inputDirection, Vector2.down);
            var dotLeft = Vector2.Dot(inputDirection, Vector2.left);
            var dotRight = Vector2.Dot(inputDirection, Vector2.right);

            if (dotUp < dotDown && dotUp < dotLeft && dotUp < dotRight)
            {
                return Direction.VerticalAction;
            }

            if (dotDown < dotLeft && dotDown < dotRight)
            {
                return Direction.VerticalAction;
            }
            
            return Direction.HorizontalAction;
        }
    }
}
