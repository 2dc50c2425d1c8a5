/*
 * Mirrors a SwitchComponent. On Awake it subscribes to the switch's OnModeChange, then rotates its
 * own transform through the Rotate extension, using the reported mode value and its own angle
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CS.SwitchSpace
{
    internal class SwitchVisualizer : MonoBehaviour, IRotableCustomAngles
    {
        [Header("RotableData")]
        public RotationAxis _rotateAround;
        [SerializeField] private List<RotationHeatValue> _angles = new List<RotationHeatValue>();
        [SerializeField] private int _currentIndex;
        [Header("Switch to mirror")] 
        [SerializeField] private SwitchComponent _switchComponent;
        
        private Quaternion _startingRotation;

        private void Awake()
        {
            // _switchComponent must be assigned in the inspector, or this throws.
            _switchComponent.OnModeChange += RotateSelf;
        }

        #region IRotable

        public int CurrentRotationIndex { get => _currentIndex; set => _currentIndex = value; }
        public List<RotationHeatValue> Angles => _angles;
        public RotationAxis RotateAround => _rotateAround;
        public Quaternion StartingRotation => _startingRotation;

        private void RotateSelf(float modeValue)
        {
            this.Rotate(transform, modeValue);
        }

        #endregion IRotable
    }
}
