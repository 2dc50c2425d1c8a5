/*
 * Reports duplicate entries in configuration collections marked with RequireUniqueValues. Marked
 * fields and then marked properties are read by reflection and must hold an IList. Anything else,
 * including null, is written to the Unity console as an error and adds nothing to the caller's
 * list. Each duplicate occurrence found is appended to the caller's list as its own error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration.Validation
{
    /// <summary>
    /// Implementation of <see cref="BaseGenericConfigurationValidator{T}"/> made for <see cref="RequireUniqueValues"/>.
    /// </summary>
    public class RequireUniqueValuesValidator : BaseGenericConfigurationValidator<RequireUniqueValues>
    {
        #region Methods

        /// <inheritdoc />
        public override void ValidateConfigurationObject(object configurationObject, ref List<ValidationErrorData> outErrors)
        {
            ValidateFields(configurationObject, ref outErrors);
            ValidateProperties(configurationObject, ref outErrors);
        }

        private void ValidateFields(object configurationObject, ref List<ValidationErrorData> outErrors)
        {
            foreach (var fieldInfo in GetFieldsWithAttributes(configurationObject.GetType()))
            {
                var memberValue = fieldInfo.Key.GetValue(configurationObject);

                ValidateMemberValue(memberValue, fieldInfo.Key.Name, ref outErrors);
            }
        }

        private void ValidateProperties(object configurationObject, ref List<ValidationErrorData> outErrors)
        {
            foreach (var propertyInfo in GetPropertiesWithAttributes(configurationObject.GetType()))
            {
                var memberValue = propertyInfo.Key.GetValue(configurationObject);

                ValidateMemberValue(memberValue, propertyInfo.Key.Name, ref outErrors);
            }
        }

        private void ValidateMemberValue(object memberValue, string memberName, ref List<ValidationErrorData> outErrors)
        {
            var collection = memberValue as IList;
            if (collection == null)
            {
                // The log names only the attribute type, not the member being checked.
                Debug.LogError(string.Format("Cannot validate {0} because is not IList. Null-reference or wrong type.", typeof(RequireUniqueValues).Name));
                return;
            }

            // The first occurrence of a value goes to alreadyChecked and every later one to
            // repeated; Contains uses Equals and scans the list, so the cost grows quadratically
            // with collection size.
            List<object> alreadyChecked = new List<object>();
            List<object> repeated = new List<object>();

            foreach (var element in collection)
            {
                if (alreadyChecked.Contains(element))
                {
                    repeated.Add(element);
                }
                else
                {
                    alreadyChecked.Add(element);
                }
            }

            // One error per extra occurrence: for [1, 2, 1, 1], value 1 is reported twice and 2
            // not at all.
            foreach (var repeatedValue in repeated)
            {
                outErrors.Add(new ValidationErrorData()
                {
                    ErrorMessage = string.Format("Collection contain duplicated value [{0}]", repeatedValue),
                    FieldName = memberName,
                });
            }
        }

        #endregion
    }
}
