/*
 * Defines the validator contract and a generic base that finds, per type, the fields and
 * properties marked with a given attribute. Lookup results are cached per type, so reflection runs
 * once per type for each validator instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Configuration.Validation
{
    public abstract class BaseConfigurationValidator
    {
        /// <summary>
        /// Adds one entry to outErrors per problem found and leaves the list alone when the object
        /// passes.
        /// </summary>
        public abstract void ValidateConfigurationObject(object configurationObject, ref List<ValidationErrorData> outErrors);
    }

    public abstract class BaseGenericConfigurationValidator<T> : BaseConfigurationValidator where T : Attribute
    {
        /// <summary>
        /// Per-type caches; an empty result is cached too, so types without marked members are not
        /// scanned again.
        /// </summary>
        private Dictionary<Type, Dictionary<FieldInfo, T>> cachedTypeToFieldsWithAttribute = new Dictionary<Type, Dictionary<FieldInfo, T>>();
        private Dictionary<Type, Dictionary<PropertyInfo, T>> cachedTypeToPropertiesWithAttribute = new Dictionary<Type, Dictionary<PropertyInfo, T>>();

        protected Dictionary<FieldInfo, T> GetFieldsWithAttributes(Type type)
        {
            Dictionary<FieldInfo, T> foundFields;
            if (cachedTypeToFieldsWithAttribute.TryGetValue(type, out foundFields))
                return foundFields;

            // A miss runs the reflection scan and stores the result; the Add assumes
            // single-threaded use, since a second thread adding the same type would throw.
            var result = ReflectionHelpers.GetAllFieldsWithAttribute<T>(type);
            cachedTypeToFieldsWithAttribute.Add(type, result);

            return result;
        }

        protected Dictionary<PropertyInfo, T> GetPropertiesWithAttributes(Type type)
        {
            Dictionary<PropertyInfo, T> foundProperties;
            if (cachedTypeToPropertiesWithAttribute.TryGetValue(type, out foundProperties))
                return foundProperties;

            var result = ReflectionHelpers.GetAllPropertiesWithAttribute<T>(type);
            cachedTypeToPropertiesWithAttribute.Add(type, result);

            return result;
        }
    }
}
