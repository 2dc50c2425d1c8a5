/*
 * Hierarchy helpers for depth and slash-joined paths, a substring counter, and a TextMeshPro
 * vertical gradient setter.
 */
using System;
using TMPro;
using UnityEngine;

public static class GUIExtensions
{
	public static int GetGameObjectHierarchyDepth(this GameObject obj)
	{
		return obj.transform.GetGameObjectHierarchyDepth();
	}

	/// <summary>
	/// Counts parents up to the root; a root gives 0, and C in A/B/C gives 2.
	/// </summary>
	public static int GetGameObjectHierarchyDepth(this Transform obj)
	{
		int depth = 0;
		while (obj.transform.parent != null)
		{
			depth++;
			obj = obj.transform.parent;
		}
		return depth;
	}

	/// <summary>
	/// Builds the path root-first; for example, Button under Panel under Canvas gives
	/// "Canvas/Panel/Button".
	/// </summary>
	public static string GetGameObjectPath(this GameObject obj)
	{
		string text = obj.name;
		while (obj.transform.parent != null)
		{
			obj = obj.transform.parent.gameObject;
			text = obj.name + "/" + text;
		}
		return text;
	}

	public static string GetGameObjectPath(this Transform transform)
	{
		string text = transform.name;
		while (transform.parent != null)
		{
			transform = transform.parent;
			text = transform.name + "/" + text;
		}
		return text;
	}

	/// <summary>
	/// Returns a count, not indexes. After each match the search skips past the match, so overlaps
	/// are not counted: "aaaa" with "aa" gives 2. An empty or null value throws.
	/// </summary>
	public static int AllIndexesOf(this string str, string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			throw new ArgumentException("the string to find may not be empty", "value");
		}
		int count = 0;
		int searchIndex = 0;
		while (searchIndex < str.Length)
		{
			searchIndex = str.IndexOf(value, searchIndex);
			if (searchIndex == -1)
			{
				break;
			}
			count++;
			searchIndex += value.Length;
		}
		return count;
	}

	public static void SetVerticalGradient(this TextMeshProUGUI text, Color upperColor, Color lowerColor)
	{
		if (text == null)
		{
			return;
		}
		// VertexGradient is a struct, so the edited copy must be assigned back to take effect.
		VertexGradient colorGradient = text.colorGradient;
		colorGradient.topRight = upperColor;
		colorGradient.topLeft = upperColor;
		colorGradient.bottomRight = lowerColor;
		colorGradient.bottomLeft = lowerColor;
		text.colorGradient = colorGradient;
	}
}
