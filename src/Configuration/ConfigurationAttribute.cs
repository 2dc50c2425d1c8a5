/*
 * Data-less marker attribute for fields and properties, which subclass members inherit.
 */
using System;

namespace Configuration
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class ConfigurationAttribute : Attribute
    {
    }
}
