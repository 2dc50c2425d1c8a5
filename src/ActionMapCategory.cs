/*
 * Serializable pair linking an action name to its category name.
 */
using System;

[Serializable]
public struct ActionMapCategory
{
	public string ActionName;

	public string CategoryName;
}
