/*
 * Spawns one TextMeshPro label per hashtag into a fixed set of line containers, each label being
 * rich text with a sized, colored "#", a space tag, then the localized tag text.
 * SimpleTagsArea.GetTagLineData localizes the tags and groups them into lines. Tags listed in
 * customDataTags take the runtime HashData/TagData style; all others take the serialized style.
 * Awake must run before any custom tag is formatted, because it seeds HashData and TagData from
 * the serialized styles. Each CreateTags call first destroys the labels made by the previous call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using LanleTix;

namespace Baking.GUI
{
	public class FormattedHashTagsArea : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI tagPrefab;

		[SerializeField] private int maxTagsPerLine = 3;

		[SerializeField] private int targetLineLength = 28;

		/// <summary>
		/// CreateTags indexes this array by line number, so it needs at least as many entries as
		/// GetTagLineData returns lines, or the index goes out of range.
		/// </summary>
		[SerializeField]
		[Tooltip("Connect at least 3 Layout Group objects.")]
		private RectTransform[] tagLines;

		[SerializeField] private int space = 4;

		private List<TextMeshProUGUI> spawnedTags = new List<TextMeshProUGUI>();

		[SerializeField] private TMPTextTagData hashData;

		[SerializeField] private TMPTextTagData textData;

		public Tuple<string, float, Color> HashData { get; set; }

		public Tuple<string, float, Color> TagData { get; set; }

		/// <summary>
		/// For languages in Localization.asianLanguages the budget drops to 65%, truncated: the
		/// default 28 becomes 18 (28 * 0.65 = 18.2).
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

		private void Awake()
		{
			HashData = new Tuple<string, float, Color>(hashData.Font.name, hashData.Size, hashData.Color);
			TagData = new Tuple<string, float, Color>(textData.Font.name, textData.Size, textData.Color);
		}

		/// <summary>
		/// The doubled braces leave a literal {0} in the result, so a later string.Format fills it
		/// with the localized tag. For example, hash size 20, space 4 and text size 18 give
		/// "&lt;size=20&gt;#&lt;/size&gt;&lt;space=4&gt;&lt;size=18&gt;{0}&lt;/size&gt;", with each
		/// size block passed through FormatColor.
		/// </summary>
		private string DefaultTagFormat => string.Format("<size={0}>#</size>", hashData.Size).FormatColor(hashData.Color) + string.Format("<space={0}>", space) + string.Format("<size={0}>{{0}}</size>", textData.Size).FormatColor(textData.Color);

		/// <summary>
		/// Same layout as DefaultTagFormat, but read from the public tuples so custom tags can be
		/// restyled at runtime; Item2 is the size and Item3 the color.
		/// </summary>
		private string CustomTagFormat => string.Format("<size={0}>#</size>", HashData.Item2).FormatColor(HashData.Item3) + string.Format("<space={0}>", space) + string.Format("<size={0}>{{0}}</size>", TagData.Item2).FormatColor(TagData.Item3);

		/// <summary>
		/// customDataTags is matched against the raw tag keys, not the localized text. bestFit
		/// selects SortTags packing instead of the in-order SplitTags.
		/// </summary>
		public void CreateTags(List<string> tags, List<string> customDataTags = null, bool bestFit = true)
		{
			ClearTags();
			List<Dictionary<string, string>> tagLineData = SimpleTagsArea.GetTagLineData(tags, TargetLineLength, maxTagsPerLine, bestFit);
			for (int i = 0; i < tagLineData.Count; i++)
			{
				foreach (KeyValuePair<string, string> lineTag in tagLineData[i])
				{
					TextMeshProUGUI spawnedTag = UnityEngine.Object.Instantiate(tagPrefab, tagLines[i]);
					if (customDataTags != null && customDataTags.Contains(lineTag.Key))
					{
						spawnedTag.text = string.Format(CustomTagFormat, lineTag.Value);
					}
					else
					{
						spawnedTag.text = string.Format(DefaultTagFormat, lineTag.Value);
					}
					spawnedTags.Add(spawnedTag);
				}
			}
			// Hides line containers that received no label; childCount counts every child of the
			// container, not only spawned tags.
			foreach (RectTransform rectTransform in tagLines)
			{
				rectTransform.gameObject.SetActive(rectTransform.childCount > 0);
			}
		}

		public void ClearTags()
		{
			for (int i = 0; i < spawnedTags.Count; i++)
			{
				// DestroyImmediate detaches the labels at once, so the childCount check at the end
				// of CreateTags no longer sees them.
				UnityEngine.Object.DestroyImmediate(spawnedTags[i].gameObject);
			}
			spawnedTags.Clear();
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

		[ContextMenu("Test 4")]
		private void TestTags4()
		{
			CreateTags(TestClass.GetTestTags(4));
		}

		[ContextMenu("Test 5")]
		private void TestTags5()
		{
			CreateTags(TestClass.GetTestTags(5));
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
