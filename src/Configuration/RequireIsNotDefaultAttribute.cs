/*
 * Data-less marker attribute for fields and properties, which subclass members inherit.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Object = UnityEngine.Object;

namespace Configuration
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class RequireIsNotDefaultAttribute : Attribute
    {
    }
}
