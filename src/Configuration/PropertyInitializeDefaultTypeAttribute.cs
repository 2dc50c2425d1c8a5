/*
 * Class-level attribute, at most one per class, that names a source type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Object = UnityEngine.Object;

namespace Configuration
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class PropertyInitializeDefaultTypeAttribute : Attribute
    {
        public Type SourceObjectType { get; set; }

        /// <summary>
        /// The configuration classes in these files each pass the node type that their
        /// PropertyInitialize properties default to.
        /// </summary>
        public PropertyInitializeDefaultTypeAttribute(Type sourceMappingType)
        {
            SourceObjectType = sourceMappingType;
        }
    }
}
