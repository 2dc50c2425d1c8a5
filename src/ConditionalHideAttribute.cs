using System;
using UnityEngine;

/// <summary>
/// Shows the marked field in the inspector only while its source fields are true; a source field
/// written as "!name" counts while it is false. HideInInspector hides the field instead of only
/// greying it out.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
public class ConditionalHideAttribute : PropertyAttribute
{
	public string ConditionalSourceField { get; set; }

	public string ConditionalSourceField2 { get; set; }

	public string[] ConditionalSourceFields { get; set; }

	public bool InverseCondition1 { get; set; }

	public bool HideInInspector { get; set; }

	public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector = false)
	{
		ConditionalSourceField = conditionalSourceField;
		HideInInspector = hideInInspector;
	}

	public ConditionalHideAttribute(bool hideInInspector, params string[] conditionalSourceFields)
	{
		HideInInspector = hideInInspector;
		ConditionalSourceFields = conditionalSourceFields ?? new string[0];
		if (ConditionalSourceFields.Length > 0)
		{
			ConditionalSourceField = ConditionalSourceFields[0];
		}
		if (ConditionalSourceFields.Length > 1)
		{
			ConditionalSourceField2 = ConditionalSourceFields[1];
		}
	}
}
