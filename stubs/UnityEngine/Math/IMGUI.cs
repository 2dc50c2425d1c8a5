// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUILayout, Event); it draws nothing and, with no device, no button is ever clicked.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Controls hand back the value they were given unchanged, and layout options are built and
	/// stored but never read. Event.current is a static slot that a test can swap to steer OnGUI
	/// code. GUIContent and GUIStyle only hold properties, with no skin behind them.
	/// </summary>
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		Ignore = 11,
		Used = 12
	}

	public sealed class Event
	{
		private static Event currentEvent = new Event { type = EventType.Repaint };

		public EventType type { get; set; }
		public Vector2 mousePosition { get; set; }
		public Vector2 delta { get; set; }
		public int button { get; set; }
		public int clickCount { get; set; }
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public bool shift { get; set; }
		public bool control { get; set; }
		public bool alt { get; set; }
		public bool command { get; set; }

		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }

		/// <summary>The event being handled; a test may set one to drive OnGUI code.</summary>
		public static Event current
		{
			get { return currentEvent; }
			// Unity leaves Event.current null outside OnGUI, but this stub never does: both the
			// starting value and any null assignment become a fresh Repaint event.
			set { currentEvent = value ?? new Event { type = EventType.Repaint }; }
		}

		public void Use()
		{
			type = EventType.Used;
		}
	}

	public class GUIContent
	{
		public static GUIContent none { get { return new GUIContent(""); } }

		public string text { get; set; }
		/// <summary>
		/// Only the two-argument constructor sets tooltip, so it stays null otherwise, whereas
		/// Unity starts it as an empty string.
		/// </summary>
		public string tooltip { get; set; }

		public GUIContent()
		{
			text = "";
		}

		public GUIContent(string text)
		{
			this.text = text;
		}

		public GUIContent(string text, string tooltip)
		{
			this.text = text;
			this.tooltip = tooltip;
		}
	}

	public class GUIStyle
	{
		public static GUIStyle none { get { return new GUIStyle(); } }

		public GUIStyle()
		{
		}

		/// <summary>
		/// Copies only name, fontSize, wordWrap, richText and alignment, so fixedWidth and
		/// fixedHeight start at 0; Unity's copy constructor takes every setting of the source
		/// style.
		/// </summary>
		public GUIStyle(GUIStyle other)
		{
			if (other != null)
			{
				fontSize = other.fontSize;
				wordWrap = other.wordWrap;
				richText = other.richText;
				alignment = other.alignment;
				name = other.name;
			}
		}

		public string name { get; set; } = "";
		public int fontSize { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
		public TextAnchor alignment { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
	}

	public sealed class GUILayoutOption
	{
		internal enum Kind
		{
			Width,
			Height,
			MinWidth,
			MaxWidth,
			MinHeight,
			MaxHeight,
			ExpandWidth,
			ExpandHeight
		}

		internal readonly Kind kind;
		internal readonly object value;

		internal GUILayoutOption(Kind kind, object value)
		{
			this.kind = kind;
			this.value = value;
		}
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static int depth { get; set; }
		public static string tooltip { get; set; } = "";

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		/// <summary>
		/// Toggle, TextField, TextArea and the sliders give back their input unchanged, where Unity
		/// returns what the user edited.
		/// </summary>
		public static bool Toggle(Rect position, bool value, string text) { return value; }
		public static string TextField(Rect position, string text) { return text; }
		public static string TextArea(Rect position, string text) { return text; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static void FocusControl(string name) { }
		public static void SetNextControlName(string name) { }
		public static string GetNameOfFocusedControl() { return ""; }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, height); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MinWidth, minWidth); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MaxWidth, maxWidth); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(GUILayoutOption.Kind.MinHeight, minHeight); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(GUILayoutOption.Kind.MaxHeight, maxHeight); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandHeight, expand); }

		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static bool RepeatButton(string text, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return text; }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static float VerticalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return selected; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
