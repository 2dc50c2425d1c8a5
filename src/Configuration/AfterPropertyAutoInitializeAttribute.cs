/*
 * Data-less marker attribute, allowed only on methods, which overrides inherit.
 */
using System;

namespace Configuration
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class AfterPropertyAutoInitializeAttribute : Attribute
    {
    }
}
