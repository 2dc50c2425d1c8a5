/*
 * Creates and caches one recognizer per sequence element: a press recognizer for buttons, or a
 * hold-direction recognizer for directions, wired to the minigame axes named in the element's
 * data. Caching keeps a direction recognizer's hold timer alive across frames, so repeated calls
 * for the same element continue the same hold.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Sushi.Minigames
{
    public class InputSequenceInputRecognizer
    {
        private readonly float directionAngleAccuracy;
        /// <summary>
        /// Keyed by element instance, since the element class defines no equality of its own.
        /// </summary>
        private readonly Dictionary<InputSequenceElement, IInputRecognizer> inputRecognizers = new Dictionary<InputSequenceElement, IInputRecognizer>();
        

        public InputSequenceInputRecognizer(float directionAngleAccuracy)
        {
            this.directionAngleAccuracy = directionAngleAccuracy;
        }

        public bool TryRecognizeInput(InputSequenceElement element)
        {
            var recognizer = GetOrCreateRecognizer(element);
            return recognizer.TryRecognize();
        }

        private IInputRecognizer GetOrCreateRecognizer(InputSequenceElement element)
        {
            if (!inputRecognizers.TryGetValue(element, out var recognizer))
            {
                recognizer = CreateRecognizer(element);
                inputRecognizers.Add(element, recognizer);
            }

            return recognizer;
        }
        
        private IInputRecognizer CreateRecognizer(InputSequenceElement inputToRecognize)
        {
            var inputData = inputToRecognize.InputData;
            switch (inputData.TypeOfInput)
            {
                case InputSequenceInputData.InputType.Button:
                    return CreateSingleRecognizer(inputData);
                case InputSequenceInputData.InputType.Direction:
                    return CreateDirectionRecognizer(inputData);
            }

            // Reached only for an input type outside the enum.
            throw new InvalidEnumArgumentException();
        }

        private SingleInputRecognizer CreateSingleRecognizer(InputSequenceInputData data)
        {
            return new SingleInputRecognizer(CreateInputActionWrapper(data.Button.Action, data.Button.AxisRange));
        }

        private DirectionInputRecognizer CreateDirectionRecognizer(InputSequenceInputData data)
        {
            // Direction wrappers get a default axis range because the direction recognizer reads
            // only raw axis values, never presses.
            var horizontalInputWrapper =
                CreateInputActionWrapper(data.Direction.HorizontalAction, default(Rewired.AxisRange));
            var verticalInputWrapper =
                CreateInputActionWrapper(data.Direction.VerticalAction, default(Rewired.AxisRange));
            return new DirectionInputRecognizer(horizontalInputWrapper, verticalInputWrapper,
                data.Direction.InputDirection, data.Direction.RequiredTime, directionAngleAccuracy);
        }

        private InputActionWrapper CreateInputActionWrapper(InputSequenceInputData.InputAction inputAction,
            Rewired.AxisRange axisRange)
        {
            switch (inputAction)
            {
                case InputSequenceInputData.InputAction.Axis1:
                    return new InputActionWrapper(Game.Input.MinigameAxis1, axisRange);
                case InputSequenceInputData.InputAction.Axis2:
                    return new InputActionWrapper(Game.Input.MinigameAxis2, axisRange);
                case InputSequenceInputData.InputAction.Unassigned:
                    // Unassigned yields a wrapper that never reports a press and reads 0 on its
                    // axis.
                    return new InputActionWrapper();
            }

            // Thrown for any other InputAction value.
            throw new InvalidEnumArgumentException();
        }
    }
}
