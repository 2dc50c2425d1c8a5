/*
 * Attribute for fields and properties that stores the disallowed values given as constructor
 * arguments.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Object = UnityEngine.Object;

namespace Configuration
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class RequireIsNotValueAttribute : Attribute
    {
        public object[] NotAllowedValues { get; private set; }

        /// <summary>
        /// Because of params, values can be listed inline, and with no arguments NotAllowedValues
        /// is an empty array.
        /// </summary>
        public RequireIsNotValueAttribute(params object[] notAllowedValues)
        {
            this.NotAllowedValues = notAllowedValues;
        }
    }
}
