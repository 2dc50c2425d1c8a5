using System;
using UnityEngine;

/// <summary>
/// Shows the marked field or property in the inspector only while the named member holds the
/// given value; with no value given, while the member is true.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class ShowWhenAttribute : PropertyAttribute
{
	public string ConditionMemberName { get; private set; }

	public object ComparedValue { get; private set; }

	public ShowWhenAttribute(string conditionMemberName, object comparedValue = null)
	{
		ConditionMemberName = conditionMemberName;
		ComparedValue = comparedValue;
	}
}
