/*
 * Reflection utilities that find instance properties, fields, methods and members, read and write
 * their values, and collect the ones that carry a given attribute. The collecting methods walk
 * from the given type up through its base types, stop before System.Object, and add each level's
 * results to one list or dictionary. Static members are never returned, because the shared binding
 * flags ask for instance members only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;

namespace Configuration
{
    public static class ReflectionHelpers
    {

        /// <summary>
        /// Covers public and non-public instance members; without Static, static members are
        /// excluded everywhere this constant is used.
        /// </summary>
        private const BindingFlags BINDING_FLAGS =
            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        ///<summary>
        /// Gets a PropertyInfo from a specific type.
        ///</summary>
        ///<param name="propertyName">Name of the property to search</param>
        ///<param name="type">The type that contains the property</param>
        ///<returns>A PropertyInfo or null</returns>
        public static System.Reflection.PropertyInfo GetPropertyByName(string propertyName, Type type)
        {
            // Returns null when no property has this name; a name shared by more than one
            // property, such as one hidden with new, makes GetProperty throw
            // AmbiguousMatchException.
            System.Reflection.PropertyInfo memberInfo = type.GetProperty(propertyName, BINDING_FLAGS);
            return memberInfo;
        }

        ///<summary>
        /// Gets the property with the given name on a particular type.
        ///</summary>
        ///<param name="memberName">Name of the member to search</param>
        ///<returns>The MemberInfo of the property found, or null</returns>
        public static MemberInfo GetMemberByName(string memberName, Type type)
        {
            MemberInfo memberInfo = type.GetProperty(memberName, BINDING_FLAGS);
            return memberInfo;
        }

        /// <summary>
        /// Only properties and fields have values here. Any other member kind returns null, which
        /// looks the same as a member whose value is null.
        /// </summary>
        public static object GetMemberValue(MemberInfo memberInfo, object memberObject)
        {
            PropertyInfo property;
            if ((property = memberInfo as PropertyInfo) != null)
            {
                return property.GetValue(memberObject);
            }

            FieldInfo field;
            if ((field = memberInfo as FieldInfo) != null)
            {
                return field.GetValue(memberObject);
            }

            return null;
        }

        /// <summary>
        /// For any member kind other than a property or a field, the call does nothing.
        /// </summary>
        public static void SetMemberValue(MemberInfo memberInfo, object memberObject, object memberInfoValue)
        {
            PropertyInfo property;
            if ((property = memberInfo as PropertyInfo) != null)
            {
                property.SetValue(memberObject, memberInfoValue);
                return;
            }

            FieldInfo field;
            if ((field = memberInfo as FieldInfo) != null)
            {
                field.SetValue(memberObject, memberInfoValue);
                return;
            }
        }

        /// <summary>
        /// Gives the declared type of a property or field, and null for any other member kind.
        /// </summary>
        public static Type GetMemberType(MemberInfo memberInfo)
        {
            PropertyInfo property;
            if ((property = memberInfo as PropertyInfo) != null)
            {
                return property.PropertyType;
            }

            FieldInfo field;
            if ((field = memberInfo as FieldInfo) != null)
            {
                return field.FieldType;
            }

            return null;
        }

        ///<summary>
        /// Gets the attribute of type T declared on the given type.
        ///</summary>
        ///<param name="sourceType">Source type</param>
        ///<typeparam name="T">The type of attribute to search for</typeparam>
        ///<returns>The attribute or null</returns>
        public static T GetTypeAttribute<T>(Type sourceType)
            where T : Attribute
        {
            // The extension method returns null when the type carries no attribute of type T.
            return sourceType.GetCustomAttribute<T>();
        }

        public static Dictionary<PropertyInfo, T> GetAllPropertiesWithAttribute<T>(Type sourceType)
            where T : Attribute
        {
            var properties = new Dictionary<PropertyInfo, T>();

            // Walking BaseType is needed because GetProperties on a derived type does not return
            // private members declared on its base types; stopping at object leaves out
            // System.Object's own level.
            for (Type type = sourceType; type != typeof(object); type = type.BaseType)
            {
                PropertyInfo[] typedProperties = type.GetProperties(BINDING_FLAGS);

                foreach (PropertyInfo typedProperty in typedProperties)
                {
                    T attr = typedProperty.GetCustomAttribute<T>();
                    if (typedProperty.GetCustomAttribute<T>() != null)
                    {
                        // The attribute instance is stored as the value, so callers get both the
                        // property and its attribute arguments in one lookup.
                        properties.Add(typedProperty, attr);
                    }
                }
            }

            return properties;
        }

        public static Dictionary<MemberInfo, T> GetAllMembersWithAttribute<T>(Type sourceType)
            where T : Attribute
        {
            var members = new Dictionary<MemberInfo, T>();

            for (Type type = sourceType; type != typeof(object); type = type.BaseType)
            {
                // GetMembers returns every member kind these flags match, so the result can mix
                // properties, fields, methods and constructors.
                MemberInfo[] typedMembers = type.GetMembers(BINDING_FLAGS);

                foreach (MemberInfo member in typedMembers)
                {
                    T attr = member.GetCustomAttribute<T>();
                    if (member.GetCustomAttribute<T>() != null)
                    {
                        members.Add(member, attr);
                    }
                }
            }

            return members;
        }

        public static Dictionary<FieldInfo, T> GetAllFieldsWithAttribute<T>(Type sourceType)
            where T : Attribute
        {
            var fields = new Dictionary<FieldInfo, T>();

            for (Type type = sourceType; type != typeof(object); type = type.BaseType)
            {
                FieldInfo[] typedFields = type.GetFields(BINDING_FLAGS);

                foreach (FieldInfo typedField in typedFields)
                {
                    T attr = typedField.GetCustomAttribute<T>();
                    if (typedField.GetCustomAttribute<T>() != null)
                    {
                        fields.Add(typedField, attr);
                    }
                }
            }

            return fields;
        }

        public static List<FieldInfo> GetAllFields(Type sourceType)
        {
            var fields = new List<FieldInfo>();

            // A non-private field declared on a base type is also visible from each derived level,
            // so it can be added once per level.
            for (Type type = sourceType; type != typeof(object); type = type.BaseType)
            {
                FieldInfo[] typedFields = type.GetFields(BINDING_FLAGS);

                fields.AddRange(typedFields);
            }

            return fields;
        }

        public static List<PropertyInfo> GetAllProperties(Type sourceType, bool includeIndexProperties)
        {
            var properties = new List<PropertyInfo>();

            for (Type type = sourceType; type != typeof(object); type = type.BaseType)
            {
                PropertyInfo[] typedProperties = type.GetProperties(BINDING_FLAGS);

                foreach (PropertyInfo typedProperty in typedProperties)
                {
                    // With includeIndexProperties false, indexers such as this[int] are left out
                    // because they have index parameters, while ordinary properties have none.
                    if (includeIndexProperties || typedProperty.GetIndexParameters().Length == 0)
                    {
                        properties.Add(typedProperty);
                    }
                }
            }

            return properties;
        }

        public static Dictionary<MethodInfo, T> GetAllMethodsWithAttribute<T>(Type sourceType)
            where T : Attribute
        {
            var methods = new Dictionary<MethodInfo, T>();

            for (Type type = sourceType; type != typeof(object); type = type.BaseType)
            {
                // GetMethods also returns property accessors and other compiler-visible methods
                // these flags match; only those carrying a T attribute are kept.
                MethodInfo[] typedMembers = type.GetMethods(BINDING_FLAGS);

                foreach (MethodInfo member in typedMembers)
                {
                    T attr = member.GetCustomAttribute<T>();
                    if (member.GetCustomAttribute<T>() != null)
                    {
                        methods.Add(member, attr);
                    }
                }
            }

            return methods;
        }
    }
}
