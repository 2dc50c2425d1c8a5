/*
 * Serializable record of one field's name, full type name and a blend flag, built either from
 * reflection data or from an existing VolumeEffectField.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace AmplifyColor
{
    [Serializable]
    public class VolumeEffectFieldFlags
    {
        public string fieldName;
        public string fieldType;
        public bool blendFlag;

        /// <summary>
        /// Leaves blendFlag at its default of false, unlike the copy constructor below.
        /// </summary>
        public VolumeEffectFieldFlags( FieldInfo pi )
        {
            fieldName = pi.Name;
            fieldType = pi.FieldType.FullName;
        }

        public VolumeEffectFieldFlags( VolumeEffectField field )
        {
            fieldName = field.fieldName;
            fieldType = field.fieldType;
            blendFlag = true;
        }
    }
}
