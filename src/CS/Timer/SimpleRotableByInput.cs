/*
 * Sets local rotation from an input value: the curve maps the input to an angle about the chosen
 * axis, applied from the rotation captured in Awake.
 */
using UnityEngine;

namespace CS.Timer
{
    public class SimpleRotableByInput : MonoBehaviour, IRotableByInput
    {
        public RotationAxis RotateAround => _rotationAxis;

        public Quaternion StartingRotation => _startingRotation;

        [SerializeField]
        private RotationAxis _rotationAxis;
        [SerializeField]
        private AnimationCurve rotationAngleByInput;
        
        private Quaternion _startingRotation;

        public void SetRotationByInput(float input)
        {
            float rotationValue = rotationAngleByInput.Evaluate(input);

            // Restoring the start rotation first makes the result absolute: a curve value of 90
            // always gives start plus 90 degrees, not an extra 90 on each call.
            transform.localRotation = _startingRotation;
            transform.Rotate(_rotationAxis.GetVector3RotationAxis() * rotationValue, Space.Self);
        }

        protected virtual void Awake()
        {
            _startingRotation = transform.localRotation;
        }
    }
}
