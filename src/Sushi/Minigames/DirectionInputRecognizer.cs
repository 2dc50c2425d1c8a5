/*
 * Recognizes a direction held steadily: the two axes form a vector that must stay within
 * angleAccuracy degrees of the required direction for requiredTime seconds of Time.time.
 */
using UnityEngine;

namespace Sushi.Minigames
{
    public class DirectionInputRecognizer : IInputRecognizer
    {
        private readonly InputActionWrapper horizontalInputActionWrapper;
        private readonly InputActionWrapper verticalInputActionWrapper;
        private readonly Vector2 requiredDirection;
        private readonly float requiredTime;
        private readonly float angleAccuracy;

        private float recognitionBeginTime;
        private bool isRecognizing;

        public DirectionInputRecognizer(InputActionWrapper horizontalInputActionWrapper, InputActionWrapper verticalInputActionWrapper,
            Vector2 requiredDirection, float requiredTime, float angleAccuracy)
        {
            this.horizontalInputActionWrapper = horizontalInputActionWrapper;
            this.verticalInputActionWrapper = verticalInputActionWrapper;
            this.requiredDirection = requiredDirection;
            this.requiredTime = requiredTime;
            this.angleAccuracy = angleAccuracy;
        }
        
        public bool TryRecognize()
        {
            var userDirection = new Vector2(horizontalInputActionWrapper.GetAxis(), verticalInputActionWrapper.GetAxis());
            // Zero input is excluded separately, because Unity's Vector2.Angle returns 0 for a
            // zero vector and would otherwise pass the angle check.
            var angle = Vector2.Angle(userDirection, requiredDirection);

            if ((userDirection.sqrMagnitude > 0f) && (angle <= angleAccuracy))
            {
                if (isRecognizing)
                {
                    // Example: with requiredTime 0.5 and a hold starting at time 2.0, the first
                    // call at 2.5 or later succeeds.
                    if (Time.time - recognitionBeginTime >= requiredTime)
                    {
                        // Resetting after success means another full hold is needed before the
                        // next success.
                        isRecognizing = false;
                        return true;
                    }
                }
                else
                {
                    isRecognizing = true;
                    recognitionBeginTime = Time.time;
                }
            }
            else
            {
                // Any release, or drift outside the angle, restarts the hold from zero.
                isRecognizing = false;
            }

            return false;
        }
    }
}
