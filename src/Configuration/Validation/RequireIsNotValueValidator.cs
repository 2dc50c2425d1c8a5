/*
 * Reports configuration members whose current value matches one of the values listed on their
 * RequireIsNotValue attribute. Marked fields and then marked properties are read by reflection
 * from the given object. Each member yields at most one error, for the first forbidden value it
 * matches, and errors are appended to the caller's list.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Configuration.Validation
{
    /// <summary>
    /// Implementation of <see cref="BaseGenericConfigurationValidator{T}"/> made for <see cref="RequireIsNotValueAttribute"/>.
    /// </summary>
    public class RequireIsNotValueValidator : BaseGenericConfigurationValidator<RequireIsNotValueAttribute>
    {
        #region Methods

        /// <inheritdoc />
        public override void ValidateConfigurationObject(object configurationObject, ref List<ValidationErrorData> outErrors)
        {
            // Fields run before properties, so field errors come first in outErrors.
            ValidateFields(configurationObject, ref outErrors);
            ValidateProperties(configurationObject, ref outErrors);
        }

        private void ValidateFields(object configurationObject, ref List<ValidationErrorData> outErrors)
        {
            foreach (var fieldInfo in GetFieldsWithAttributes(configurationObject.GetType()))
            {
                var notAllowedValues = fieldInfo.Value.NotAllowedValues;
                var memberValue = fieldInfo.Key.GetValue(configurationObject);

                var error = ValidateMemberValue(memberValue, notAllowedValues, fieldInfo.Key.Name);

                if (error != null)
                {
                    outErrors.Add(error);
                }
            }
        }

        private void ValidateProperties(object configurationObject, ref List<ValidationErrorData> outErrors)
        {
            foreach (var propertyInfo in GetPropertiesWithAttributes(configurationObject.GetType()))
            {
                var notAllowedValues = propertyInfo.Value.NotAllowedValues;
                var memberValue = propertyInfo.Key.GetValue(configurationObject);

                var error = ValidateMemberValue(memberValue, notAllowedValues, propertyInfo.Key.Name);

                if (error != null)
                {
                    outErrors.Add(error);
                }
            }
        }

        private ValidationErrorData ValidateMemberValue(object memberValue, object[] notAllowedValues, string memberName)
        {
            for (int i = 0; i < notAllowedValues.Length; i++)
            {
                // When IsNull reports the member as null, it matches only an entry that is the
                // same reference, such as a null entry; otherwise Equals is used, so a boxed int 0
                // does not match a long 0 entry.
                if (memberValue.IsNull() && memberValue == notAllowedValues[i]
                    || !memberValue.IsNull() && memberValue.Equals(notAllowedValues[i]))
                {
                    return new ValidationErrorData()
                    {
                        ErrorMessage = string.Format("Field contain not allowed value [{0}].", notAllowedValues[i]),
                        FieldName = memberName,
                    };
                }
            }

            // Null means the member holds none of the forbidden values.
            return null;
        }

        #endregion
    }
}
