/*
 * Data-less marker attribute, allowed only on methods, which overrides inherit.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Object = UnityEngine.Object;

namespace Configuration
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class CustomInitializeAttribute : Attribute
    {
    }
}
