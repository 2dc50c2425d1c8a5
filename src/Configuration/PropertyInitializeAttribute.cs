/*
 * Property-only attribute holding a source type, an initializer type and a custom property name,
 * all set as named arguments.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Object = UnityEngine.Object;

namespace Configuration
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class PropertyInitializeAttribute : Attribute
    {
        public Type SourceObjectType { get; set; }

        /// <summary>
        /// This default is used unless a named InitializerType argument replaces it.
        /// </summary>
        public Type InitializerType { get; set; } = typeof(ReferenceCopyPropertyInitializer); 

        public string CustomPropertyName { get; set; } = string.Empty;
    }
}
