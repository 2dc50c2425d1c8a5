/*
 * Walks an object graph from one or more root objects and runs every concrete validator on each
 * object it reaches. It recurses through fields, stepping into each element of array fields and
 * skipping primitives and strings. A visited set stops cycles and shared references from being
 * validated twice. Each run returns whether any validator found an error, and in verbose mode it
 * logs each error with the chain of owners that led to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using LanleTix;

namespace Configuration.Validation
{
	public class ConfigurationValidation
	{
		/// <summary>
		/// One link in the path from a validated object back up to its root; the root has no parent
		/// and an empty field name.
		/// </summary>
		private class ObjectInfo
		{
			public object TargetObject { get; set; }
			public string ParentFieldName { get; set; }
			public ObjectInfo ParentInfo { get; set; }

			public ObjectInfo(object targetObject)
			{
				this.TargetObject = targetObject;
				this.ParentFieldName = string.Empty;
				this.ParentInfo = null;
			}
			public ObjectInfo(object targetObject, string parentFieldName, ObjectInfo parentInfo)
			{
				this.TargetObject = targetObject;
				this.ParentFieldName = parentFieldName;
				this.ParentInfo = parentInfo;
			}
		}

		/// <summary>
		/// Filled once by the constructor with one instance of each concrete validator type.
		/// </summary>
		private List<BaseConfigurationValidator> availableValidators = new List<BaseConfigurationValidator>();
		private bool verboseValidation;
		private bool errorOcurred;
		/// <summary>
		/// Cleared at the start of each run; it both breaks reference cycles and keeps an object
		/// reached along two paths from being reported twice.
		/// </summary>
		private HashSet<object> processedObjects = new HashSet<object>();
		private Dictionary<Type, List<ReferenceMemberAccessBase>> cachedTypeToReferenceMembers = new Dictionary<Type, List<ReferenceMemberAccessBase>>();

		public ConfigurationValidation()
		{
			FindAllAvailableValidators();
		}

		/// <summary>
		/// Scans every loaded assembly, so each non-abstract validator subclass needs a public
		/// parameterless constructor for Activator.CreateInstance.
		/// </summary>
		private void FindAllAvailableValidators()
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var types = assembly.GetTypes();
				foreach (Type type in types)
				{
					if (typeof(BaseConfigurationValidator).IsAssignableFrom(type) && !type.IsAbstract)
					{
						availableValidators.Add((BaseConfigurationValidator)Activator.CreateInstance(type));
					}
				}
			}
		}

		public bool ValidateConfiguration(object configurationObject, bool verbose)
		{
			processedObjects.Clear();

			verboseValidation = verbose;
			errorOcurred = false;

			ValidateSingleObject(configurationObject, new ObjectInfo(configurationObject));

			return !errorOcurred;
		}

		/// <summary>
		/// The visited set is cleared once for the whole list, so an object shared between two
		/// roots is validated only under the first.
		/// </summary>
		public bool ValidateConfiguration(List<object> configurationObjects, bool verbose)
		{
			processedObjects.Clear();

			verboseValidation = verbose;
			errorOcurred = false;

			foreach (var I in configurationObjects)
				ValidateSingleObject(I, new ObjectInfo(I));

			return !errorOcurred;
		}

		private void ValidateSingleObject(object objectToValidate, ObjectInfo objectInfo)
		{
			// Primitives and strings are neither validated nor walked; other value types such as
			// structs and enums still are.
			if (objectToValidate.IsNull() || IsTypeWorthValidating(objectToValidate.GetType()) == false || processedObjects.Contains(objectToValidate))
				return;

			processedObjects.Add(objectToValidate);

			ValidateObjectUsingValidators(objectToValidate, objectInfo);
			ValidateObjectMembers(objectToValidate, objectInfo);
		}

		private void ValidateObjectUsingValidators(object objectToValidate, ObjectInfo objectInfo)
		{
			List<ValidationErrorData> errors = new List<ValidationErrorData>();

			foreach (BaseConfigurationValidator validator in availableValidators)
			{
				validator.ValidateConfigurationObject(objectToValidate, ref errors);
			}

			// The error flag is set whether or not verbose logging is on.
			errorOcurred |= errors.Count > 0;

			if (verboseValidation)
			{
				foreach (ValidationErrorData errorData in errors)
				{
					LogError(errorData, objectInfo);
				}
			}
		}

		private void ValidateObjectMembers(object objectToValidate, ObjectInfo objectInfo)
		{
			var allReferenceMembers = GeTypeReferenceMembers(objectToValidate.GetType());
			foreach (ReferenceMemberAccessBase member in allReferenceMembers)
			{
				// Only true arrays are walked element by element; other collection fields go
				// through the plain branch and are walked by their own fields.
				if (member.MemberType.IsArray)
				{
					IList memberValue = member.GetValue(objectToValidate) as IList;
					if (memberValue != null)
					{
						ObjectInfo arrayObjectInfo = new ObjectInfo(memberValue, member.MemberName, objectInfo);
						for (int i = 0; i < memberValue.Count; i++)
						{
							object arrayElement = memberValue[i];
							// Elements hang off an info for the array itself, so a logged path
							// shows both the index and the array field name.
							ValidateSingleObject(arrayElement, new ObjectInfo(arrayElement, string.Format("ElementIndex[{0}]", i), arrayObjectInfo));
						}
					}
				}
				else if (IsTypeWorthValidating(member.MemberType))
				{
					object memberValue = member.GetValue(objectToValidate);
					ObjectInfo nextObjectInfo = new ObjectInfo(memberValue, member.MemberName, objectInfo);
					ValidateSingleObject(memberValue, nextObjectInfo);
				}
			}
		}

		private bool IsTypeWorthValidating(Type type)
		{
			return !type.IsPrimitive && type != typeof(string);
		}

		/// <summary>
		/// Only fields are wrapped, so values held in properties are not followed; the list is
		/// cached per type.
		/// </summary>
		private List<ReferenceMemberAccessBase> GeTypeReferenceMembers(Type objectType)
		{
			List<ReferenceMemberAccessBase> foundMembers;
			if (cachedTypeToReferenceMembers.TryGetValue(objectType, out foundMembers))
				return foundMembers;

			List<ReferenceMemberAccessBase> result = new List<ReferenceMemberAccessBase>();

			ReflectionHelpers.GetAllFields(objectType).ForEach(x => result.Add(new FieldMemberAccess(x)));

			cachedTypeToReferenceMembers.Add(objectType, result);

			return result;
		}

		private void LogError(ValidationErrorData errorData, ObjectInfo objectInfo)
		{
			Debug.LogError(
				  "Error message:\n"
				+ errorData.ErrorMessage
				+ "\nMember path (from member to highest level owner object):\n"
				+ RecreateFieldPath(objectInfo, errorData.FieldName));
		}

		private string RecreateFieldPath(ObjectInfo objectInfo, string fieldName)
		{
			int entryIndex = 1;
			string fieldPath = string.Format("{0}. {1}.{2}\n", entryIndex, objectInfo.TargetObject.GetType().Name, fieldName);

			while (objectInfo.ParentInfo != null)
			{
				entryIndex += 1;
				fieldPath += string.Format("{0}. {1}.{2}\n", entryIndex, objectInfo.ParentInfo.TargetObject.GetType().Name, objectInfo.ParentFieldName);
				objectInfo = objectInfo.ParentInfo;
			}

			return fieldPath;
		}
	}
}
