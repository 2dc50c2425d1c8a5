using System;
using TMPro;
using UnityEngine;

// Token: 0x02000055 RID: 85
public static class GUIExtensions
{
	// Token: 0x060001AF RID: 431 RVA: 0x000116AA File Offset: 0x0000F8AA
	public static int GetGameObjectHierarchyDepth(this GameObject obj)
	{
		return obj.transform.GetGameObjectHierarchyDepth();
	}

	// Token: 0x060001B0 RID: 432 RVA: 0x000116B7 File Offset: 0x0000F8B7
	public static int GetGameObjectHierarchyDepth(this Transform obj)
	{
		int num = 0;
		// A root object has depth 0; each parent adds 1.
		while (obj.transform.parent != null)
		{
			num++;
			obj = obj.transform.parent;
		}
		return num;
	}

	// Token: 0x060001B1 RID: 433 RVA: 0x000116D4 File Offset: 0x0000F8D4
	public static string GetGameObjectPath(this GameObject obj)
	{
		string text = obj.name;
		while (obj.transform.parent != null)
		{
			obj = obj.transform.parent.gameObject;
			// The path runs from the root down, joined with slashes, for example
			// Root/Panel/Button.
			text = obj.name + "/" + text;
		}
		return text;
	}

	// Token: 0x060001B2 RID: 434 RVA: 0x00011718 File Offset: 0x0000F918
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

	// Token: 0x060001B3 RID: 435 RVA: 0x00011754 File Offset: 0x0000F954
	public static int AllIndexesOf(this string str, string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			// An empty search string would never advance the index, so it is rejected.
			throw new ArgumentException("the string to find may not be empty", "value");
		}
		int num = 0;
		int num2 = 0;
		while (num2 < str.Length)
		{
			num2 = str.IndexOf(value, num2);
			if (num2 == -1)
			{
				break;
			}
			num++;
			// Skipping past each match counts only non-overlapping ones: "aa" in "aaaa" gives 2,
			// not 3.
			num2 += value.Length;
		}
		return num;
	}

	// Token: 0x060001B4 RID: 436 RVA: 0x0001179E File Offset: 0x0000F99E
	public static void SetVerticalGradient(this TextMeshProUGUI text, Color upperColor, Color lowerColor)
	{
		// A null target is ignored without error.
		if (text == null)
		{
			return;
		}
		// VertexGradient is a struct, so the copy is changed and then assigned back.
		VertexGradient colorGradient = text.colorGradient;
		colorGradient.topRight = upperColor;
		colorGradient.topLeft = upperColor;
		colorGradient.bottomRight = lowerColor;
		colorGradient.bottomLeft = lowerColor;
		text.colorGradient = colorGradient;
	}
}
