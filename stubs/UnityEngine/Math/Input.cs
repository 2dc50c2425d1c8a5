// Stand-in for the Unity engine: legacy Input; with no device nothing is pressed, but a test can press keys, buttons and axes through the Set... calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keys and virtual buttons each keep a KeyState that SetKey or SetButton toggles, and the
	/// getters read that state against Time.frameCount. A virtual button with a default mapping
	/// also counts when one of its keys is held, pressed or released. Axes come from values a test
	/// set, else from held keys, and ResetAll clears all of it between tests.
	/// </summary>
	public static class Input
	{
		private class KeyState
		{
			public bool held;
			public bool pendingDown;
			public bool pendingUp;
			public int downFrame = -1;
			public int upFrame = -1;
		}

		private static readonly Dictionary<KeyCode, KeyState> keys = new Dictionary<KeyCode, KeyState>();
		private static readonly Dictionary<string, KeyState> buttons = new Dictionary<string, KeyState>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static Vector3 mousePositionValue;
		private static Vector2 mouseScrollDeltaValue;
		private static string inputStringValue = "";

		// Unity's default virtual buttons and the keys that drive them.
		private static readonly Dictionary<string, KeyCode[]> buttonKeys = new Dictionary<string, KeyCode[]>
		{
			{ "Fire1", new[] { KeyCode.Mouse0, KeyCode.LeftControl } },
			{ "Fire2", new[] { KeyCode.Mouse1, KeyCode.LeftAlt } },
			{ "Fire3", new[] { KeyCode.Mouse2, KeyCode.LeftShift } },
			{ "Jump", new[] { KeyCode.Space } },
			{ "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space } },
			{ "Cancel", new[] { KeyCode.Escape } }
		};

		/// <summary>A test presses (true) or releases (false) a key or mouse button; the next frame that reads it sees it go down or up.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			SetState(GetState(keys, key), pressed);
		}

		public static void SetMouseButton(int button, bool pressed)
		{
			SetKey(KeyCode.Mouse0 + button, pressed);
		}

		public static void SetButton(string buttonName, bool pressed)
		{
			SetState(GetState(buttons, buttonName), pressed);
		}

		public static void SetAxis(string axisName, float value)
		{
			axes[axisName] = value;
		}

		public static void SetMousePosition(Vector3 position)
		{
			mousePositionValue = position;
		}

		public static void SetMouseScrollDelta(Vector2 delta)
		{
			mouseScrollDeltaValue = delta;
		}

		public static void SetInputString(string value)
		{
			inputStringValue = value ?? "";
		}

		/// <summary>Releases everything a test set.</summary>
		public static void ResetAll()
		{
			keys.Clear();
			buttons.Clear();
			axes.Clear();
			mousePositionValue = Vector3.zero;
			mouseScrollDeltaValue = Vector2.zero;
			inputStringValue = "";
		}

		private static KeyState GetState<T>(Dictionary<T, KeyState> table, T id)
		{
			KeyState s;
			if (!table.TryGetValue(id, out s))
			{
				s = new KeyState();
				table[id] = s;
			}
			return s;
		}

		private static void SetState(KeyState s, bool pressed)
		{
			if (pressed && !s.held)
			{
				s.held = true;
				s.pendingDown = true;
				s.pendingUp = false;
			}
			else if (!pressed && s.held)
			{
				s.held = false;
				s.pendingUp = true;
				s.pendingDown = false;
			}
		}

		// A press or release counts as "this frame" for the first frame in which it is read.
		private static KeyState Observe(KeyState s)
		{
			if (s == null)
			{
				return null;
			}
			int frame = Time.frameCount;
			if (s.pendingDown)
			{
				s.pendingDown = false;
				s.downFrame = frame;
			}
			if (s.pendingUp)
			{
				s.pendingUp = false;
				s.upFrame = frame;
			}
			return s;
		}

		private static KeyState Find(KeyCode key)
		{
			KeyState s;
			keys.TryGetValue(key, out s);
			return Observe(s);
		}

		private static KeyState Find(string buttonName)
		{
			KeyState s;
			buttons.TryGetValue(buttonName, out s);
			return Observe(s);
		}

		public static bool GetKey(KeyCode key)
		{
			KeyState s = Find(key);
			return s != null && s.held;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			KeyState s = Find(key);
			return s != null && s.downFrame == Time.frameCount;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			KeyState s = Find(key);
			return s != null && s.upFrame == Time.frameCount;
		}

		private static KeyCode KeyFromName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("Input Key named: " + name + " is unknown");
			}
			string n = name.Trim().ToLowerInvariant();
			switch (n)
			{
				case "space": return KeyCode.Space;
				case "return": case "enter": return KeyCode.Return;
				case "escape": return KeyCode.Escape;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "tab": return KeyCode.Tab;
				case "backspace": return KeyCode.Backspace;
				case "delete": return KeyCode.Delete;
			}
			if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z')
			{
				return (KeyCode)n[0];
			}
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9')
			{
				return KeyCode.Alpha0 + (n[0] - '0');
			}
			if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int mb))
			{
				return KeyCode.Mouse0 + mb;
			}
			KeyCode parsed;
			if (Enum.TryParse(name.Replace(" ", ""), true, out parsed))
			{
				return parsed;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static bool GetButton(string buttonName)
		{
			KeyState s = Find(buttonName);
			if (s != null && s.held)
			{
				return true;
			}
			KeyCode[] mapped;
			if (buttonKeys.TryGetValue(buttonName, out mapped))
			{
				foreach (KeyCode k in mapped)
				{
					if (GetKey(k))
					{
						return true;
					}
				}
			}
			// A name that was neither set by a test nor mapped gives false here, where Unity
			// throws an ArgumentException for a button its input settings do not define.
			return false;
		}

		public static bool GetButtonDown(string buttonName)
		{
			KeyState s = Find(buttonName);
			if (s != null && s.downFrame == Time.frameCount)
			{
				return true;
			}
			KeyCode[] mapped;
			if (buttonKeys.TryGetValue(buttonName, out mapped))
			{
				foreach (KeyCode k in mapped)
				{
					if (GetKeyDown(k))
					{
						return true;
					}
				}
			}
			return false;
		}

		public static bool GetButtonUp(string buttonName)
		{
			KeyState s = Find(buttonName);
			if (s != null && s.upFrame == Time.frameCount)
			{
				return true;
			}
			KeyCode[] mapped;
			if (buttonKeys.TryGetValue(buttonName, out mapped))
			{
				foreach (KeyCode k in mapped)
				{
					if (GetKeyUp(k))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>A value a test set, else Unity's default keyboard axes (Horizontal, Vertical) from the keys held, else 0.</summary>
		public static float GetAxisRaw(string axisName)
		{
			float v;
			if (axes.TryGetValue(axisName, out v))
			{
				return v;
			}
			switch (axisName)
			{
				case "Horizontal":
					return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
				case "Vertical":
					return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
				case "Mouse ScrollWheel":
					return mouseScrollDeltaValue.y;
				// Any other axis name gives 0 here, where Unity throws an ArgumentException for an
				// axis its input settings do not define.
				default:
					return 0f;
			}
		}

		public static float GetAxis(string axisName)
		{
			// Returns the raw value, with none of the smoothing Unity applies through each axis's
			// sensitivity and gravity, so a held D gives 1 at once.
			return GetAxisRaw(axisName);
		}

		public static bool anyKey
		{
			get
			{
				foreach (KeyValuePair<KeyCode, KeyState> pair in keys)
				{
					if (pair.Value.held)
					{
						return true;
					}
				}
				return false;
			}
		}

		public static bool anyKeyDown
		{
			get
			{
				bool any = false;
				foreach (KeyValuePair<KeyCode, KeyState> pair in keys)
				{
					any |= Observe(pair.Value).downFrame == Time.frameCount;
				}
				return any;
			}
		}

		public static Vector3 mousePosition { get { return mousePositionValue; } }
		public static Vector2 mouseScrollDelta { get { return mouseScrollDeltaValue; } }
		public static string inputString { get { return inputStringValue; } }
		public static bool mousePresent { get { return true; } }
		public static bool touchSupported { get { return false; } }
		public static int touchCount { get { return 0; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static string compositionString { get { return ""; } }
		public static Vector2 compositionCursorPos { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;

		public static string[] GetJoystickNames()
		{
			return new string[0];
		}

		/// <summary>Unity zeroes the axes for a frame; here the values a test set for axes are cleared.</summary>
		public static void ResetInputAxes()
		{
			axes.Clear();
		}
	}
}
