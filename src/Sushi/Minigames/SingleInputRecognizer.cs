/*
 * Recognizes button-style input: succeeds whenever the wrapped action reports a press, and keeps
 * no timing state between calls.
 */
using UnityEngine;

namespace Sushi.Minigames
{
    public class SingleInputRecognizer : IInputRecognizer
    {
        private readonly InputActionWrapper inputActionWrapper;
        
        public SingleInputRecognizer(InputActionWrapper inputActionWrapper)
        {
            this.inputActionWrapper = inputActionWrapper;
        }

        public bool TryRecognize()
        {
            return inputActionWrapper.GetButtonDown();
        }
    }
}
