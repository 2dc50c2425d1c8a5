/*
 * Wraps a field or a property behind one interface that reports the member's declared type, its
 * name and its value on a given object. ConfigurationValidation uses these wrappers to decide
 * which members to step into and to name them in error paths.
 */
using System;
using System.Reflection;

namespace Configuration.Validation
{
    public abstract class ReferenceMemberAccessBase
    {
        /// <summary>
        /// The declared type, not the runtime type of the current value, so it is what the array
        /// check in ConfigurationValidation tests.
        /// </summary>
        public Type MemberType { get; protected set; }
        public string MemberName { get; protected set; }

        public abstract object GetValue(object targetObject);
    }

    public class FieldMemberAccess : ReferenceMemberAccessBase
    {
        public FieldMemberAccess(FieldInfo fieldInfo)
        {
            this.fieldInfo = fieldInfo;
            this.MemberType = fieldInfo.FieldType;
            this.MemberName = fieldInfo.Name;
        }

        public override object GetValue(object targetObject)
        {
            return fieldInfo.GetValue(targetObject);
        }

        private FieldInfo fieldInfo;
    }

    public class PropertyMemberAccess : ReferenceMemberAccessBase
    {
        public PropertyMemberAccess(PropertyInfo propertyInfo)
        {
            this.propertyInfo = propertyInfo;
            this.MemberType = propertyInfo.PropertyType;
            this.MemberName = propertyInfo.Name;
        }

        /// <summary>
        /// Reads through the getter, so any getter logic runs and any exception it throws
        /// propagates.
        /// </summary>
        public override object GetValue(object targetObject)
        {
            return propertyInfo.GetValue(targetObject);
        }

        private PropertyInfo propertyInfo;
    }
}
