/*
 * Data-less marker attribute, allowed only on methods, which overrides inherit.
 */
using System;
using Object = UnityEngine.Object;

namespace Configuration
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class CustomInitializeAsyncAttribute : Attribute
    {
    }
}
