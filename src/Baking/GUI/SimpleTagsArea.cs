/*
 * Lays out localized hashtags across a fixed set of line containers, spawning one SimpleTag per
 * tag. GetTagLineData localizes the raw tags, dropping duplicates. It then hands them either to
 * SortTags, which repeatedly packs the tag lengths whose sum comes closest under the line budget,
 * or to SplitTags, which fills lines in order. FormattedHashTagsArea uses the same static helpers.
 * CreateTags clears earlier tags, spawns the new ones and hides empty lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Baking.GUI
{
	public class SimpleTagsArea : MonoBehaviour
	{
		[SerializeField] private SimpleTag tagPrefab;

		[SerializeField] private int maxTagsPerLine = 3;

		/// <summary>
		/// Needs at least as many entries as GetTagLineData returns lines, since CreateTags indexes
		/// it by line number.
		/// </summary>
		[SerializeField]
		[Tooltip("Connect at least 3 Layout Group objects.")]
		private RectTransform[] tagLines;

		/// <summary>
		/// Asian languages get 65% of the budget, truncated.
		/// </summary>
		public int TargetLineLength
		{
			get
			{
				if (Localization.asianLanguages.Any((string x) => x == Localization.language))
				{
					return (int)(targetLineLength * 0.65f);
				}
				return targetLineLength;
			}
		}

		[SerializeField] private int targetLineLength = 28;

		private List<SimpleTag> spawnedTags = new List<SimpleTag>();

		public IReadOnlyList<SimpleTag> Tags => spawnedTags;

		public void CreateTags(List<string> tags, bool bestFit = true)
		{
			ClearTags();
			List<Dictionary<string, string>> tagLineData = GetTagLineData(tags, TargetLineLength, maxTagsPerLine, bestFit);
			for (int i = 0; i < tagLineData.Count; i++)
			{
				foreach (KeyValuePair<string, string> lineTag in tagLineData[i])
				{
					SimpleTag spawnedTag = UnityEngine.Object.Instantiate(tagPrefab, tagLines[i]);
					// The key is the raw tag and the value is its localized text.
					spawnedTag.SetText(lineTag.Key, lineTag.Value);
					spawnedTags.Add(spawnedTag);
				}
			}
			foreach (RectTransform rectTransform in tagLines)
			{
				rectTransform.gameObject.SetActive(rectTransform.childCount > 0);
			}
		}

		private void ClearTags()
		{
			for (int i = 0; i < spawnedTags.Count; i++)
			{
				UnityEngine.Object.DestroyImmediate(spawnedTags[i].gameObject);
			}
			spawnedTags.Clear();
		}

		/// <summary>
		/// Consumes the dictionary it is given: GetTagsForLine removes every tag it places, and the
		/// loop ends when none remain.
		/// </summary>
		public static List<Dictionary<string, string>> SortTags(Dictionary<string, string> tags, int targetLineLength, int maxTagsPerLine)
		{
			List<Dictionary<string, string>> lines = new List<Dictionary<string, string>>();
			while (tags.Count > 0)
			{
				Dictionary<string, string> tagsForLine = GetTagsForLine(tags, targetLineLength, maxTagsPerLine);
				lines.Add(tagsForLine);
			}
			return lines;
		}

		public static List<Dictionary<string, string>> SplitTags(Dictionary<string, string> tags, int targetLineLength, int maxTagsPerLine)
		{
			List<Dictionary<string, string>> lines = new List<Dictionary<string, string>>();
			Dictionary<string, string> currentLine = new Dictionary<string, string>();
			foreach (KeyValuePair<string, string> tag in tags)
			{
				// A new line starts when the current one is full, or when adding this tag would
				// push its summed text length past the budget; an empty line always takes the tag,
				// even one longer than the budget. For example, with budget 28 and max 3, lengths
				// 10, 12 and 9 give lines [10, 12] and [9], since 22 + 9 = 31.
				if (currentLine.Count == maxTagsPerLine || (currentLine.Count > 0 && currentLine.Sum((KeyValuePair<string, string> x) => x.Value.Length) + tag.Value.Length > targetLineLength))
				{
					lines.Add(currentLine);
					currentLine = new Dictionary<string, string>();
				}
				currentLine.Add(tag.Key, tag.Value);
			}
			// The last line is always added, so empty input yields one empty line.
			lines.Add(currentLine);
			return lines;
		}

		public static List<Dictionary<string, string>> GetTagLineData(List<string> tags, int targetLineLength, int maxTagsPerLine, bool bestFit = true)
		{
			Dictionary<string, string> localizedTags = new Dictionary<string, string>();
			tags.ForEach(delegate(string x)
			{
				// TryAdd keeps the first occurrence of a repeated tag, so each tag appears once.
				localizedTags.TryAdd(x, Localization.GetBakingHashtag(x));
			});
			if (bestFit)
			{
				return SortTags(localizedTags, targetLineLength, maxTagsPerLine);
			}
			return SplitTags(localizedTags, targetLineLength, maxTagsPerLine);
		}

		private static Dictionary<string, string> GetTagsForLine(Dictionary<string, string> tags, int targetLineLength, int maxTagsPerLine)
		{
			Dictionary<string, string> tagsForLine = new Dictionary<string, string>();
			// Tags are matched back to the chosen lengths by length alone. Tags of equal length
			// are therefore interchangeable; the first match is taken and then removed, so a
			// repeated length picks the next such tag.
			List<int> chosenLengths = tags.Select((KeyValuePair<string, string> x) => x.Value.Length).SumClosestLowerThan(targetLineLength).ToList();
			bool isFallback = false;
			// When no combination is returned, the first tag alone fills the line, so a tag longer
			// than the budget still gets placed.
			if (chosenLengths.Count == 0)
			{
				isFallback = true;
				chosenLengths.Add(tags.First().Value.Length);
			}
			int index = 0;
			// Normally at most maxTagsPerLine tags are taken; the fallback places its single tag
			// whatever that limit is.
			while (index < chosenLengths.Count() && (index < maxTagsPerLine || isFallback))
			{
				KeyValuePair<string, string> keyValuePair = tags.First((KeyValuePair<string, string> x) => x.Value.Length == chosenLengths[index]);
				tagsForLine.TryAdd(keyValuePair.Key, keyValuePair.Value);
				tags.Remove(keyValuePair.Key);
				index++;
			}
			return tagsForLine;
		}

		[ContextMenu("Clear")]
		private void TestClear()
		{
			ClearTags();
		}

		[ContextMenu("Test 3")]
		private void TestTags3()
		{
			CreateTags(TestClass.GetTestTags(3));
		}

		[ContextMenu("Test 5")]
		private void TestTags5()
		{
			CreateTags(TestClass.GetTestTags(5));
		}

		[ContextMenu("Test 10")]
		private void TestTags10()
		{
			CreateTags(TestClass.GetTestTags(10));
		}

		private static class TestClass
		{
			public static List<string> testTags = new List<string>
			{
				"Cake", "Filing", "Decoration", "Suhar", "DoughyDough", "BestFrostingEvent", "Frosting", "Love", "Layers", "Chocolate",
				"Sweetgram", "Likes", "Candle"
			};

			/// <summary>
			/// count must not exceed the 13 entries in testTags, because the loop stops only once
			/// that many distinct tags have been drawn.
			/// </summary>
			public static List<string> GetTestTags(int count)
			{
				List<string> pickedTags = new List<string>();
				while (pickedTags.Count < count)
				{
					string tag = testTags.RandomElement();
					if (!pickedTags.Any((string x) => x == tag))
					{
						pickedTags.Add(tag);
					}
				}
				return pickedTags;
			}
		}
	}
}
