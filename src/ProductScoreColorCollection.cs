/*
 * Maps product score outcomes and percentage scores to colours configured on the asset, falling
 * back to white.
 */
using System;
using System.Collections.Generic;
using Recipes.Scoring;
using UnityEngine;
using LanleTix;

[CreateAssetMenu(fileName = "ProductScoreColorCollection", menuName = "CS/ProductScoreColorCollection")]
public class ProductScoreColorCollection : ScriptableObject
{
	[Serializable]
	private class PercentageColorEntry : SerializablePair<int, Color>
	{
	}

	[SerializeField]
	private Color perfectProductScoreColor;

	[SerializeField]
	private Color goodProductScoreColor;

	[SerializeField]
	private Color badProductScoreColor;

	[SerializeField]
	private Color missingProductScoreColor;

	[SerializeField]
	private Color unwantedProductScoreColor;

	[SerializeField]
	private List<PercentageColorEntry> percentageScoreColorEntries;

	public Color GetScoreByScoreOutromeType(ProductScoreOutcomeType type)
	{
		switch (type)
		{
		case ProductScoreOutcomeType.Perfect:
			return perfectProductScoreColor;
		case ProductScoreOutcomeType.Good:
			return goodProductScoreColor;
		case ProductScoreOutcomeType.Bad:
			return badProductScoreColor;
		case ProductScoreOutcomeType.Missing:
			return missingProductScoreColor;
		case ProductScoreOutcomeType.Unwanted:
			return unwantedProductScoreColor;
		default:
			return Color.white;
		}
	}

	/// <summary>
	/// Returns the colour of the last entry in list order whose key is at most percentage. With
	/// entries (0, red), (50, yellow), (90, green), 75 gives yellow; below every key the result is
	/// white.
	/// </summary>
	public Color GetColorByPercentageScore(int percentage)
	{
		Color result = Color.white;
		foreach (PercentageColorEntry percentageScoreColorEntry in percentageScoreColorEntries)
		{
			if (percentage >= percentageScoreColorEntry.Key)
			{
				result = percentageScoreColorEntry.Value;
			}
		}
		return result;
	}
}
