/*
 * Switch that shows its mode by rotating its transform through a serialized list of angle entries,
 * each carrying a mode value. Awake stores the starting local rotation and registers for saving.
 * TurnOff returns to that rotation and index 0, TurnOn calls Rotate with 1, and ChangeMode rotates
 * by a custom index or to the next or previous entry before the base handling. Each change is
 * announced with the value at the current index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CS.SwitchSpace
{
    public class SwitchCustomRotable : SwitchComponent, IRotableCustomAngles, ISaveable
    {
        [Header("RotableData")]
        public RotationAxis _rotateAround;
        
        [SerializeField] private List<RotationHeatValue> _angles;
        [SerializeField] private int _currentRotationIndex;

        private Quaternion _startingRotation;
        
        public bool SaveInDefaultSave => false;
        public int SavePriority => 310;

        #region PublicInterface

        /// <summary>
        /// CurrentRotationIndex must stay within _angles, or the indexer throws.
        /// </summary>
        public override float ModeValue => _angles[CurrentRotationIndex].value;

        #endregion PublicInterface
        
        #region UnityMethods

        protected override void Awake()
        {
            base.Awake();
            _startingRotation = transform.localRotation;
            Game.SaveLoadManager?.RegisterToSave(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Game.SaveLoadManager?.UnregisterFromSave(this);
        }

        #endregion UnityMethods
        
        #region IRotable

        public RotationAxis RotateAround => _rotateAround;
        public Quaternion StartingRotation => _startingRotation;
        public int CurrentRotationIndex { get => _currentRotationIndex; set => _currentRotationIndex = value; }
        public List<RotationHeatValue> Angles => _angles;
        
        public override void TurnOff()
        {
            this.RotateToStart(transform);
            CurrentRotationIndex = 0;
            InvokeOnModeChanged(ModeValue);
        }

        public override void TurnOn()
        {
            this.Rotate(transform, 1);
            InvokeOnModeChanged(ModeValue);
        }
        
        #endregion  IRotable
        
        #region ISaveable
        public ISavePack SaveYourself()
        {
            return CustomRotableSave.Save(this);
        }
        #endregion ISaveable

        public override void ChangeMode(bool next = true, int customIndex = -1)
        {
            // A value of -1 means no custom index; any other value is passed to Rotate as the
            // target.
            if(customIndex != -1)
                this.Rotate(transform, customIndex);
            
            else this.Rotate(transform, next);
            base.ChangeMode(next, customIndex);
        }
    }
}
