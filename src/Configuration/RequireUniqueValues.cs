/*
 * Data-less marker attribute for fields and properties, which subclass members inherit; its
 * constructor takes no arguments and does nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Object = UnityEngine.Object;

namespace Configuration
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class RequireUniqueValues : Attribute
    {
        public RequireUniqueValues()
        {
        }
    }
}
