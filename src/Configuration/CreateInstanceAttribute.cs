/*
 * Attribute for fields and properties that carries an optional Type, exposed read-only as
 * CustomInstanceType.
 */
using System;

namespace Configuration
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class CreateInstanceAttribute : Attribute
    {
        public Type CustomInstanceType { get; private set; }

        /// <summary>
        /// The parameterless form leaves CustomInstanceType null, so no custom type is named.
        /// </summary>
        public CreateInstanceAttribute()
        {
            CustomInstanceType = null;
        }

        /// <summary>
        /// Stores the given type unchecked; passing null has the same result as the parameterless
        /// form.
        /// </summary>
        public CreateInstanceAttribute(Type customInstanceType)
        {
            CustomInstanceType = customInstanceType;
        }
    }
}
