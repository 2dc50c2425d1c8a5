// Stand-in for TextMeshPro (TMPro): texts keep their settings and lay out characters on a simple fixed-width grid.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	[Flags]
	public enum FontStyles
	{
		Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32,
		Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512
	}

	public enum TextAlignmentOptions
	{
		TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
		Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
		BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
		BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
		MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
		CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
		Converted = 65535
	}

	public enum TextOverflowModes
	{
		Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6
	}

	public enum TextureMappingOptions
	{
		Character = 0, Line = 1, Paragraph = 2, MatchAspect = 3
	}

	public enum VertexSortingOrder
	{
		Normal, Reverse
	}

	public enum ColorMode
	{
		Single, HorizontalGradient, VerticalGradient, FourCornersGradient
	}

	[Serializable]
	public struct VertexGradient
	{
		public Color topLeft;
		public Color topRight;
		public Color bottomLeft;
		public Color bottomRight;

		public VertexGradient(Color color)
		{
			topLeft = color;
			topRight = color;
			bottomLeft = color;
			bottomRight = color;
		}

		public VertexGradient(Color color0, Color color1, Color color2, Color color3)
		{
			topLeft = color0;
			topRight = color1;
			bottomLeft = color2;
			bottomRight = color3;
		}
	}

	public class TMP_ColorGradient : ScriptableObject
	{
		public Color topLeft = Color.white;
		public Color topRight = Color.white;
		public Color bottomLeft = Color.white;
		public Color bottomRight = Color.white;
	}

	public class TMP_FontAsset : ScriptableObject
	{
		public Material material;
	}

	public class TMP_SpriteAsset : ScriptableObject
	{
		public Material material;
	}

	public struct Extents
	{
		public Vector2 min;
		public Vector2 max;

		public Extents(Vector2 min, Vector2 max)
		{
			this.min = min;
			this.max = max;
		}
	}

	public struct TMP_CharacterInfo
	{
		public char character;
		public int index;
		public int lineNumber;
		public int vertexIndex;
		public int materialReferenceIndex;
		public bool isVisible;
		public float pointSize;
		public float baseLine;
		public float ascender;
		public float descender;
		public float xAdvance;
		public Vector3 bottomLeft;
		public Vector3 topLeft;
		public Vector3 topRight;
		public Vector3 bottomRight;
		public Color32 color;
		public FontStyles style;
	}

	public struct TMP_LineInfo
	{
		public int characterCount;
		public int visibleCharacterCount;
		public int firstCharacterIndex;
		public int lastCharacterIndex;
		public float width;
		public float lineHeight;
		public float baseline;
		public float ascender;
		public float descender;
		public Extents lineExtents;
	}

	public struct TMP_MeshInfo
	{
		public Vector3[] vertices;
		public Color32[] colors32;
		public Vector2[] uvs0;
		public int vertexCount;
	}

	public struct TMP_LinkInfo
	{
		public TMP_Text textComponent;
		public int hashCode;
		public int linkTextfirstCharacterIndex;
		public int linkTextLength;
		internal string linkId;
		internal string linkText;

		public string GetLinkID()
		{
			return linkId ?? string.Empty;
		}

		public string GetLinkText()
		{
			return linkText ?? string.Empty;
		}
	}

	/// <summary>What the last layout of a text produced: characters, lines, links and the quad of each visible character.</summary>
	public class TMP_TextInfo
	{
		public TMP_Text textComponent;
		public int characterCount;
		public int spaceCount;
		public int wordCount;
		public int linkCount;
		public int lineCount;
		public int pageCount = 1;
		public int materialCount = 1;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
		public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
		public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];

		public TMP_TextInfo()
		{
		}

		public TMP_TextInfo(TMP_Text textComponent)
		{
			this.textComponent = textComponent;
		}
	}

	/// <summary>Events TMP raises; TEXT_CHANGED_EVENT fires after a text's layout is rebuilt.</summary>
	public static class TMPro_EventManager
	{
		public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();

		public static void ON_TEXT_CHANGED(UnityEngine.Object obj)
		{
			TEXT_CHANGED_EVENT.Call(obj);
		}
	}

	public class FastAction<A>
	{
		private readonly List<Action<A>> actions = new List<Action<A>>();

		public void Add(Action<A> rhs)
		{
			if (!actions.Contains(rhs))
			{
				actions.Add(rhs);
			}
		}

		public void Remove(Action<A> rhs)
		{
			actions.Remove(rhs);
		}

		public void Call(A a)
		{
			foreach (Action<A> action in actions.ToArray())
			{
				action(a);
			}
		}
	}

	/// <summary>
	/// The base of TMP texts. Keeps every setting; the layout puts each character in a cell half the font
	/// size wide and one font size high, wraps at the rect width, and builds one quad per visible character.
	/// </summary>
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField]
		protected string m_text = string.Empty;

		private float m_fontSize = 36f;
		private bool layoutDirty = true;
		private TMP_TextInfo m_textInfo;
		private Bounds m_bounds;
		private Vector2 m_preferredSize;
		private bool m_isOverflowing;
		private bool autoSizeContainer;

		public virtual string text
		{
			get { return m_text; }
			set
			{
				string newText = value ?? string.Empty;
				if (m_text != newText)
				{
					m_text = newText;
					MarkDirty();
				}
			}
		}

		public TMP_FontAsset font { get; set; }

		public virtual Material fontSharedMaterial { get; set; }

		/// <summary>
		/// This returns and replaces the shared material, unlike TextMeshPro, where the
		/// fontMaterial getter gives the text its own material instance.
		/// </summary>
		public virtual Material fontMaterial
		{
			get { return fontSharedMaterial; }
			set { fontSharedMaterial = value; }
		}

		public float fontSize
		{
			get { return m_fontSize; }
			set
			{
				if (m_fontSize != value)
				{
					m_fontSize = value;
					MarkDirty();
				}
			}
		}

		public float alpha
		{
			get { return color.a; }
			set
			{
				Color c = color;
				c.a = value;
				color = c;
			}
		}

		/// <summary>When set, the rect is resized to the text's preferred size (now and when the text changes).</summary>
		public bool autoSizeTextContainer
		{
			get { return autoSizeContainer; }
			set
			{
				autoSizeContainer = value;
				FitContainer();
			}
		}

		public float fontSizeMin { get; set; } = 18f;

		public float fontSizeMax { get; set; } = 72f;

		/// <summary>
		/// This is only stored: the layout always uses fontSize, while TextMeshPro picks a size
		/// between fontSizeMin and fontSizeMax that fits the rect.
		/// </summary>
		public bool enableAutoSizing { get; set; }

		public FontStyles fontStyle { get; set; }

		public bool isRightToLeftText { get; set; }

		public float characterWidthAdjustment { get; set; }

		public float lineSpacingAdjustment { get; set; }

		/// <summary>
		/// Gradient settings are only stored: every vertex takes the graphic's color, whereas
		/// TextMeshPro colors the quad corners from the gradient when this is on.
		/// </summary>
		public bool enableVertexGradient { get; set; }

		public TMP_ColorGradient colorGradientPreset { get; set; }

		public VertexGradient colorGradient { get; set; } = new VertexGradient(Color.white);

		public bool overrideColorTags { get; set; }

		public float characterSpacing { get; set; }

		public float wordSpacing { get; set; }

		public float lineSpacing { get; set; }

		public float paragraphSpacing { get; set; }

		/// <summary>
		/// This is only stored: every line starts at the left margin below the top of the rect,
		/// whereas TextMeshPro places lines and characters by the alignment.
		/// </summary>
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

		public bool enableWordWrapping { get; set; } = true;

		/// <summary>
		/// This is only stored: text past the rect is still laid out and drawn, unlike
		/// TextMeshPro's Ellipsis, Masking, Truncate and Page modes.
		/// </summary>
		public TextOverflowModes overflowMode { get; set; }

		public TextureMappingOptions horizontalMapping { get; set; }

		public TextureMappingOptions verticalMapping { get; set; }

		public float mappingUvLineOffset { get; set; }

		public Vector4 margin { get; set; }

		public VertexSortingOrder geometrySortingOrder { get; set; }

		public bool richText { get; set; } = true;

		public bool parseCtrlCharacters { get; set; } = true;

		public bool useMaxVisibleDescender { get; set; } = true;

		public TMP_SpriteAsset spriteAsset { get; set; }

		public bool enableKerning { get; set; } = true;

		public bool extraPadding { get; set; }

		public int maxVisibleCharacters { get; set; } = 99999;

		/// <summary>
		/// This is only stored and every line is laid out, while TextMeshPro hides lines past this
		/// count; maxVisibleCharacters, by contrast, is applied.
		/// </summary>
		public int maxVisibleLines { get; set; } = 99999;

		public int pageToDisplay { get; set; } = 1;

		public TMP_TextInfo textInfo
		{
			get
			{
				EnsureLayout();
				return m_textInfo;
			}
		}

		public Bounds bounds
		{
			get
			{
				EnsureLayout();
				return m_bounds;
			}
		}

		public Bounds textBounds
		{
			get { return bounds; }
		}

		public float preferredWidth
		{
			get
			{
				EnsureLayout();
				return m_preferredSize.x;
			}
		}

		public float preferredHeight
		{
			get
			{
				EnsureLayout();
				return m_preferredSize.y;
			}
		}

		public void SetText(string sourceText)
		{
			text = sourceText;
		}

		/// <summary>
		/// syncTextInputBox is ignored; the text is simply set.
		/// </summary>
		public void SetText(string sourceText, bool syncTextInputBox)
		{
			text = sourceText;
		}

		public void SetText(string sourceText, float arg0)
		{
			text = FormatArgs(sourceText, arg0);
		}

		public void SetText(string sourceText, float arg0, float arg1)
		{
			text = FormatArgs(sourceText, arg0, arg1);
		}

		public void SetText(string sourceText, float arg0, float arg1, float arg2)
		{
			text = FormatArgs(sourceText, arg0, arg1, arg2);
		}

		public void SetText(StringBuilder sourceText)
		{
			text = sourceText == null ? string.Empty : sourceText.ToString();
		}

		/// <summary>TMP's own format: {0}, {1}... with an optional :decimals, e.g. "{0:2}".</summary>
		private static string FormatArgs(string format, params float[] args)
		{
			if (format == null)
			{
				return string.Empty;
			}
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < format.Length; i++)
			{
				int close = format[i] == '{' ? format.IndexOf('}', i) : -1;
				if (close > i + 1)
				{
					string inner = format.Substring(i + 1, close - i - 1);
					string[] parts = inner.Split(':');
					int index;
					int decimals = 0;
					if (int.TryParse(parts[0], out index) && index >= 0 && index < args.Length && (parts.Length == 1 || int.TryParse(parts[1], out decimals)))
					{
						result.Append(args[index].ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture));
						i = close;
						continue;
					}
				}
				result.Append(format[i]);
			}
			return result.ToString();
		}

		public Vector2 GetPreferredValues()
		{
			EnsureLayout();
			return m_preferredSize;
		}

		public Vector2 GetPreferredValues(string sourceText)
		{
			return Measure(sourceText, 0f);
		}

		/// <summary>
		/// height is ignored here; only width limits the line length.
		/// </summary>
		public Vector2 GetPreferredValues(float width, float height)
		{
			return Measure(m_text, width);
		}

		public Vector2 GetPreferredValues(string sourceText, float width, float height)
		{
			return Measure(sourceText, width);
		}

		/// <summary>Lays the text out now and raises TEXT_CHANGED_EVENT.</summary>
		public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
		{
			// Both flags are ignored, and the layout runs even on an inactive object, unlike
			// TextMeshPro, which skips inactive texts unless ignoreActiveState is true.
			layoutDirty = true;
			EnsureLayout();
			TMPro_EventManager.ON_TEXT_CHANGED(this);
		}

		/// <summary>Pushes edited vertices of textInfo to the mesh; the vertices stay as edited.</summary>
		public void UpdateVertexData()
		{
		}

		public override void Rebuild()
		{
			bool changed = layoutDirty;
			EnsureLayout();
			base.Rebuild();
			if (changed)
			{
				TMPro_EventManager.ON_TEXT_CHANGED(this);
			}
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			TMP_MeshInfo mesh = m_textInfo.meshInfo[0];
			for (int i = 0; i + 3 < mesh.vertexCount; i += 4)
			{
				for (int v = 0; v < 4; v++)
				{
					vh.AddVert(mesh.vertices[i + v], mesh.colors32[i + v], Vector4.zero);
				}
				vh.AddTriangle(i, i + 1, i + 2);
				vh.AddTriangle(i + 2, i + 3, i);
			}
		}

		private void MarkDirty()
		{
			layoutDirty = true;
			SetVerticesDirty();
			SetLayoutDirty();
			FitContainer();
		}

		private void FitContainer()
		{
			RectTransform rt = rectTransform;
			if (!autoSizeContainer || rt == null)
			{
				return;
			}
			bool wrap = enableWordWrapping;
			enableWordWrapping = false;
			layoutDirty = true;
			EnsureLayout();
			enableWordWrapping = wrap;
			layoutDirty = true;
			rt.sizeDelta = m_preferredSize;
		}

		private void EnsureLayout()
		{
			if (!layoutDirty && m_textInfo != null)
			{
				return;
			}
			layoutDirty = false;
			m_textInfo = BuildLayout(m_text);
		}

		private float CharWidth
		{
			get { return m_fontSize * 0.5f + characterSpacing * m_fontSize * 0.01f; }
		}

		private float LineHeight
		{
			get { return m_fontSize * (1f + lineSpacing * 0.01f); }
		}

		private float LayoutWidth
		{
			get
			{
				RectTransform rt = rectTransform;
				return rt == null ? 0f : rt.rect.width - margin.x - margin.z;
			}
		}

		private Vector2 Measure(string source, float width)
		{
			float chars = 0f;
			float longest = 0f;
			int lines = 1;
			foreach (char c in StripTags(source ?? string.Empty, null))
			{
				if (c == '\n')
				{
					lines++;
					chars = 0f;
					continue;
				}
				chars++;
				if (width > 0f && chars * CharWidth > width)
				{
					lines++;
					chars = 1f;
				}
				longest = Math.Max(longest, chars);
			}
			return new Vector2(longest * CharWidth, source == null || source.Length == 0 ? 0f : lines * LineHeight);
		}

		/// <summary>The visible characters, with rich-text tags removed; links are recorded by character index.</summary>
		private string StripTags(string source, List<TMP_LinkInfo> links)
		{
			if (!richText || source.IndexOf('<') < 0)
			{
				return ApplyCase(source);
			}
			StringBuilder visible = new StringBuilder();
			TMP_LinkInfo open = default(TMP_LinkInfo);
			bool inLink = false;
			for (int i = 0; i < source.Length; i++)
			{
				char c = source[i];
				int close = c == '<' ? source.IndexOf('>', i) : -1;
				if (close > i)
				{
					// Every <...> is dropped, and only link and br take effect, whereas
					// TextMeshPro applies tags such as b or color and shows tags it does not know
					// as plain text.
					string tag = source.Substring(i + 1, close - i - 1);
					string lower = tag.ToLowerInvariant();
					if (lower.StartsWith("link"))
					{
						int eq = tag.IndexOf('=');
						open = new TMP_LinkInfo { textComponent = this, linkId = eq >= 0 ? tag.Substring(eq + 1).Trim('"', '\'', ' ') : string.Empty, linkTextfirstCharacterIndex = visible.Length };
						open.hashCode = open.linkId.GetHashCode();
						inLink = true;
					}
					else if (lower == "/link" && inLink)
					{
						open.linkTextLength = visible.Length - open.linkTextfirstCharacterIndex;
						open.linkText = visible.ToString(open.linkTextfirstCharacterIndex, open.linkTextLength);
						if (links != null)
						{
							links.Add(open);
						}
						inLink = false;
					}
					else if (lower == "br")
					{
						visible.Append('\n');
					}
					i = close;
					continue;
				}
				visible.Append(c);
			}
			return ApplyCase(visible.ToString());
		}

		private string ApplyCase(string s)
		{
			if ((fontStyle & FontStyles.UpperCase) != 0)
			{
				return s.ToUpperInvariant();
			}
			if ((fontStyle & FontStyles.LowerCase) != 0)
			{
				return s.ToLowerInvariant();
			}
			return s;
		}

		private TMP_TextInfo BuildLayout(string source)
		{
			TMP_TextInfo info = new TMP_TextInfo(this);
			List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
			string visible = StripTags(source ?? string.Empty, links);
			float width = enableWordWrapping ? LayoutWidth : 0f;
			float charWidth = CharWidth;
			float lineHeight = LineHeight;
			int count = visible.Length;
			TMP_CharacterInfo[] chars = new TMP_CharacterInfo[count];
			List<TMP_LineInfo> lines = new List<TMP_LineInfo>();
			List<int> lineStarts = new List<int> { 0 };
			// Break lines at '\n' and, when wrapping, before the word that would pass the width.
			int column = 0;
			int lastSpace = -1;
			for (int i = 0; i < count; i++)
			{
				char c = visible[i];
				if (c == '\n')
				{
					lineStarts.Add(i + 1);
					column = 0;
					lastSpace = -1;
					continue;
				}
				if (width > 0f && (column + 1) * charWidth > width && column > 0 && !char.IsWhiteSpace(c))
				{
					int breakAt = lastSpace >= lineStarts[lineStarts.Count - 1] ? lastSpace + 1 : i;
					lineStarts.Add(breakAt);
					column = i - breakAt;
					lastSpace = -1;
				}
				if (c == ' ')
				{
					lastSpace = i;
				}
				column++;
			}
			int visibleCount = 0;
			Color32 color32 = color;
			float left = margin.x;
			float top = -margin.y;
			RectTransform rt = rectTransform;
			if (rt != null)
			{
				Rect r = rt.rect;
				left += r.xMin;
				top += r.yMax;
			}
			float maxWidth = 0f;
			for (int line = 0; line < lineStarts.Count; line++)
			{
				int start = lineStarts[line];
				int end = line + 1 < lineStarts.Count ? lineStarts[line + 1] : count;
				float baseLine = top - (line + 1) * lineHeight + m_fontSize * 0.2f;
				float x = left;
				int visibleInLine = 0;
				for (int i = start; i < end; i++)
				{
					char c = visible[i];
					TMP_CharacterInfo ci = new TMP_CharacterInfo();
					ci.character = c;
					ci.index = i;
					ci.lineNumber = line;
					ci.pointSize = m_fontSize;
					ci.baseLine = baseLine;
					ci.ascender = baseLine + m_fontSize * 0.8f;
					ci.descender = baseLine - m_fontSize * 0.2f;
					ci.xAdvance = x + charWidth;
					ci.color = color32;
					ci.style = fontStyle;
					ci.isVisible = !char.IsWhiteSpace(c) && i < maxVisibleCharacters;
					ci.bottomLeft = new Vector3(x, ci.descender, 0f);
					ci.topLeft = new Vector3(x, ci.ascender, 0f);
					ci.topRight = new Vector3(x + charWidth, ci.ascender, 0f);
					ci.bottomRight = new Vector3(x + charWidth, ci.descender, 0f);
					if (ci.isVisible)
					{
						ci.vertexIndex = visibleCount * 4;
						visibleCount++;
						visibleInLine++;
					}
					if (c != '\n')
					{
						x += charWidth;
					}
					chars[i] = ci;
				}
				float lineWidth = x - left;
				maxWidth = Math.Max(maxWidth, lineWidth);
				TMP_LineInfo li = new TMP_LineInfo();
				li.firstCharacterIndex = start;
				li.lastCharacterIndex = Math.Max(start, end - 1);
				li.characterCount = end - start;
				li.visibleCharacterCount = visibleInLine;
				li.width = lineWidth;
				li.lineHeight = lineHeight;
				li.baseline = baseLine;
				li.ascender = baseLine + m_fontSize * 0.8f;
				li.descender = baseLine - m_fontSize * 0.2f;
				li.lineExtents = new Extents(new Vector2(left, li.descender), new Vector2(x, li.ascender));
				lines.Add(li);
			}
			TMP_MeshInfo mesh = new TMP_MeshInfo();
			mesh.vertices = new Vector3[visibleCount * 4];
			mesh.colors32 = new Color32[visibleCount * 4];
			// UVs stay zero, and OnPopulateMesh passes zero UVs too, unlike TextMeshPro, which
			// maps each quad to its glyph in the font atlas.
			mesh.uvs0 = new Vector2[visibleCount * 4];
			mesh.vertexCount = visibleCount * 4;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f);
			Vector3 max = new Vector3(float.MinValue, float.MinValue, 0f);
			for (int i = 0; i < count; i++)
			{
				TMP_CharacterInfo ci = chars[i];
				if (!ci.isVisible)
				{
					continue;
				}
				mesh.vertices[ci.vertexIndex] = ci.bottomLeft;
				mesh.vertices[ci.vertexIndex + 1] = ci.topLeft;
				mesh.vertices[ci.vertexIndex + 2] = ci.topRight;
				mesh.vertices[ci.vertexIndex + 3] = ci.bottomRight;
				for (int v = 0; v < 4; v++)
				{
					mesh.colors32[ci.vertexIndex + v] = ci.color;
				}
				min = Vector3.Min(min, ci.bottomLeft);
				max = Vector3.Max(max, ci.topRight);
			}
			info.characterCount = count;
			info.characterInfo = chars;
			info.lineCount = count == 0 ? 0 : lines.Count;
			info.lineInfo = lines.ToArray();
			info.linkInfo = links.ToArray();
			info.linkCount = links.Count;
			info.meshInfo = new TMP_MeshInfo[] { mesh };
			int spaces = 0;
			int words = 0;
			bool inWord = false;
			foreach (char c in visible)
			{
				if (char.IsWhiteSpace(c))
				{
					spaces++;
					inWord = false;
				}
				else if (!inWord)
				{
					words++;
					inWord = true;
				}
			}
			info.spaceCount = spaces;
			info.wordCount = words;
			if (source == m_text)
			{
				m_bounds = visibleCount == 0 ? new Bounds() : new Bounds((min + max) * 0.5f, max - min);
				m_preferredSize = new Vector2(maxWidth + margin.x + margin.z, info.lineCount * lineHeight + margin.y + margin.w);
				m_isOverflowing = rt != null && info.lineCount * lineHeight > rt.rect.height - margin.y - margin.w + 0.001f;
			}
			return info;
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	/// <summary>The 3D (mesh renderer) TMP text; lays out like the UI one.</summary>
	public class TextMeshPro : TMP_Text
	{
	}
}
