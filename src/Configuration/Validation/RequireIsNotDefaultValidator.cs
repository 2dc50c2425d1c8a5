/*
 * Reports each field or property marked with RequireIsNotDefaultAttribute whose value equals its
 * type's default, giving null for reference types and the zero value for value types. Marked
 * members are looked up through the inherited per-type caches, and fields are checked before
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LanleTix;

namespace Configuration.Validation
{
	public class RequireIsNotDefaultValidator : BaseGenericConfigurationValidator<RequireIsNotDefaultAttribute>
	{
		/// <summary>
		/// Adds at most one error per marked member, with fields reported before properties.
		/// </summary>
		public override void ValidateConfigurationObject(object configurationObject, ref List<ValidationErrorData> outErrors)
		{
			ValidateFields(configurationObject, ref outErrors);
			ValidateProperties(configurationObject, ref outErrors);
		}

		private void ValidateFields(object configurationObject, ref List<ValidationErrorData> outErrors)
		{
			var fieldsWithAttributes = GetFieldsWithAttributes(configurationObject.GetType());
			foreach (KeyValuePair<FieldInfo, RequireIsNotDefaultAttribute> item in fieldsWithAttributes)
			{
				Type memberType = item.Key.FieldType;
				object memberValue = item.Key.GetValue(configurationObject);

				ValidationErrorData errorData = ValidateMemberValue(memberValue, memberType, item.Key.Name);
				if (errorData != null)
					outErrors.Add(errorData);
			}
		}

		private void ValidateProperties(object configurationObject, ref List<ValidationErrorData> outErrors)
		{
			var propertiesWithAttributes = GetPropertiesWithAttributes(configurationObject.GetType());
			foreach (KeyValuePair<PropertyInfo, RequireIsNotDefaultAttribute> item in propertiesWithAttributes)
			{
				Type memberType = item.Key.PropertyType;
				object memberValue = item.Key.GetValue(configurationObject);

				ValidationErrorData errorData = ValidateMemberValue(memberValue, memberType, item.Key.Name);
				if (errorData != null)
					outErrors.Add(errorData);
			}
		}

		/// <summary>
		/// For value types the default comes from Activator.CreateInstance, so a float holding 0
		/// yields the message with [0]. A failure while creating or comparing is reported as an
		/// error of its own rather than thrown.
		/// </summary>
		private ValidationErrorData ValidateMemberValue(object memberValue, Type memberType, string memberName)
		{
			if (memberType.IsValueType)
			{
				try
				{
					object defaultValue = Activator.CreateInstance(memberType);
					if (memberValue.Equals(defaultValue))
					{
						return new ValidationErrorData()
						{
							ErrorMessage = string.Format("Field contain default value of [{0}].", defaultValue),
							FieldName = memberName
						};
					}
				}
				catch (Exception ex)
				{
					return new ValidationErrorData()
					{
						ErrorMessage = "Failed to check object default value.\n" + ex.Message + "\n" + ex.StackTrace,
						FieldName = memberName
					};
				}
			}
			else if (memberValue.IsNull())
			{
				return new ValidationErrorData()
				{
					ErrorMessage = string.Format("Field contain default value of [null]."),
					FieldName = memberName
				};
			}

			return null;
		}
	}
}
