// Stand-in for Rewired: a player reads its actions through its enabled controller maps from UnityEngine.Input; its controllers and maps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
	/// <summary>
	/// A player. An action's value is the sum of the elements bound to it in the player's enabled maps (a button
	/// counts 1 while held); "down" and "up" hold for the frame of the change, as each action's value is taken once a frame.
	/// </summary>
	public class Player
	{
		private sealed class ActionState
		{
			public int frame = -1;
			public float value;
			public float previousValue;
			public float pressTime;
			public bool timedPressReported;
		}

		private readonly Dictionary<string, ActionState> states = new Dictionary<string, ActionState>();

		internal Player(int id, string name)
		{
			this.id = id;
			this.name = name;
			descriptiveName = name;
			controllers = new ControllerHelper(this);
		}

		public int id { get; private set; }

		public string name { get; private set; }

		public string descriptiveName { get; private set; }

		public bool isPlaying { get; set; } = true;

		public ControllerHelper controllers { get; private set; }

		private ActionState State(string actionName, InputActionType type)
		{
			InputAction action = ReInput.mapping.Require(actionName, type);
			ActionState state;
			if (!states.TryGetValue(actionName ?? string.Empty, out state))
			{
				state = new ActionState();
				states[actionName ?? string.Empty] = state;
			}
			if (state.frame != Time.frameCount)
			{
				state.previousValue = state.value;
				state.frame = Time.frameCount;
			}
			float value = action == null ? 0f : Value(action.id, false);
			if (state.value == 0f && value != 0f)
			{
				state.pressTime = Time.unscaledTime;
				state.timedPressReported = false;
			}
			state.value = value;
			return state;
		}

		/// <summary>The sum of the bound elements in the enabled maps of connected controllers; with sensitivity, axes are scaled by the input behaviour.</summary>
		private float Value(int actionId, bool sensitivity)
		{
			float sum = 0f;
			foreach (ControllerMap map in controllers.maps.GetAllMaps())
			{
				Controller controller = map.controller;
				if (!map.enabled || controller == null || !controller.enabled)
				{
					continue;
				}
				foreach (ActionElementMap element in map.ElementMapsWithAction(actionId))
				{
					sum += element.Value(controller) * (sensitivity ? controllers.maps.Sensitivity(element) : 1f);
				}
			}
			return sum;
		}

		/// <summary>At the end of each frame every action takes its value, which the next frame's "down" and "up" compare with.</summary>
		internal void EndFrame()
		{
			foreach (InputAction action in ReInput.mapping.Actions)
			{
				State(action.name, action.type);
			}
		}

		public bool GetButton(string actionName)
		{
			return State(actionName, InputActionType.Button).value != 0f;
		}

		public bool GetButtonDown(string actionName)
		{
			ActionState state = State(actionName, InputActionType.Button);
			return state.value != 0f && state.previousValue == 0f;
		}

		public bool GetButtonUp(string actionName)
		{
			ActionState state = State(actionName, InputActionType.Button);
			return state.value == 0f && state.previousValue != 0f;
		}

		/// <summary>True once, on the first read after the button has been held for the given seconds.</summary>
		public bool GetButtonTimedPressDown(string actionName, float time)
		{
			ActionState state = State(actionName, InputActionType.Button);
			if (state.value == 0f || state.timedPressReported || Time.unscaledTime - state.pressTime < time)
			{
				return false;
			}
			state.timedPressReported = true;
			return true;
		}

		public float GetAxis(string actionName)
		{
			State(actionName, InputActionType.Axis);
			InputAction action = ReInput.mapping.GetAction(actionName);
			return action == null ? 0f : Value(action.id, true);
		}

		public float GetAxisRaw(string actionName)
		{
			return State(actionName, InputActionType.Axis).value;
		}

		/// <summary>The value at the frame before this one.</summary>
		public float GetAxisPrev(string actionName)
		{
			return State(actionName, InputActionType.Axis).previousValue;
		}

		public float GetAxisRawPrev(string actionName)
		{
			return GetAxisPrev(actionName);
		}

		public sealed class ControllerHelper
		{
			private readonly Player player;
			private Controller lastActive;
			private int polledFrame = -1;

			internal ControllerHelper(Player player)
			{
				this.player = player;
				maps = new MapHelper(player);
			}

			public MapHelper maps { get; private set; }

			public Keyboard Keyboard
			{
				get { return ReInput.keyboard; }
			}

			public Mouse Mouse
			{
				get { return ReInput.mouse; }
			}

			public int joystickCount
			{
				get { return ReInput.joysticks.Count; }
			}

			public IList<Joystick> Joysticks
			{
				get { return ReInput.joysticks.AsReadOnly(); }
			}

			public Controller GetController(ControllerType controllerType, int controllerId)
			{
				return ReInput.FindController(controllerType, controllerId);
			}

			/// <summary>The controller that gave the last input (an element held or an axis off zero, looked at once a frame); null before any input.</summary>
			public Controller GetLastActiveController()
			{
				if (polledFrame != Time.frameCount && (lastActive == null || !lastActive.isConnected || !IsActive(lastActive)))
				{
					lastActive = ReInput.joysticks.Cast<Controller>().Concat(new Controller[] { ReInput.mouse, ReInput.keyboard }).FirstOrDefault(IsActive) ?? lastActive;
				}
				polledFrame = Time.frameCount;
				return lastActive != null && lastActive.isConnected ? lastActive : null;
			}

			private static bool IsActive(Controller controller)
			{
				return ControllerElement.Of(controller.type).Any(e => e.Value(controller) != 0f);
			}

			public T GetLastActiveController<T>() where T : Controller
			{
				return GetLastActiveController() as T;
			}
		}

		/// <summary>The player's controller maps, and the sensitivities of its input behaviours.</summary>
		public sealed class MapHelper
		{
			private readonly Player player;
			private readonly List<ControllerMap> mapList = new List<ControllerMap>();
			private readonly List<InputBehavior> behaviors = new List<InputBehavior> { new InputBehavior { id = 0, name = "Default" } };
			private int nextMapId;

			internal MapHelper(Player player)
			{
				this.player = player;
			}

			public IList<InputBehavior> InputBehaviors
			{
				get { return behaviors; }
			}

			internal float Sensitivity(ActionElementMap element)
			{
				if (element.elementType != ControllerElementType.Axis)
				{
					return 1f;
				}
				switch (element.controllerMap.controllerType)
				{
					case ControllerType.Mouse:
						return element.elementIdentifierId < 2 ? behaviors[0].mouseXYAxisSensitivity : behaviors[0].mouseOtherAxisSensitivity;
					case ControllerType.Joystick:
						return behaviors[0].joystickAxisSensitivity;
					default:
						return behaviors[0].customControllerAxisSensitivity;
				}
			}

			/// <summary>Adds the maps of the input configuration's "playerMaps" for this controller's type.</summary>
			internal void AddStartMaps(Controller controller)
			{
				foreach (string xml in ReInput.mapping.startMaps)
				{
					ControllerMap map = ControllerMap.FromXml(xml);
					if (map != null && map.controllerType == controller.type)
					{
						AddMapFromXml(controller.type, controller.id, xml);
					}
				}
			}

			internal void RemoveMaps(Controller controller)
			{
				mapList.RemoveAll(m => m.controllerType == controller.type && m.controllerId == controller.id);
			}

			public IEnumerable<ControllerMap> GetAllMaps()
			{
				return mapList.ToList();
			}

			public IEnumerable<ControllerMap> GetAllMaps(ControllerType controllerType)
			{
				return mapList.Where(m => m.controllerType == controllerType).ToList();
			}

			public IEnumerable<ControllerMap> GetMapsInCategory(ControllerType controllerType, int controllerId, int categoryId)
			{
				return mapList.Where(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId).ToList();
			}

			public IEnumerable<ControllerMap> GetMapsInCategory(ControllerType controllerType, int controllerId, string categoryName)
			{
				InputMapCategory category = ReInput.mapping.GetMapCategory(categoryName);
				return category == null ? new List<ControllerMap>() : GetMapsInCategory(controllerType, controllerId, category.id);
			}

			public void SetMapsEnabled(bool state, int categoryId)
			{
				foreach (ControllerMap map in mapList.Where(m => m.categoryId == categoryId))
				{
					map.enabled = state;
				}
			}

			public void SetMapsEnabled(bool state, string categoryName)
			{
				InputMapCategory category = ReInput.mapping.GetMapCategory(categoryName);
				if (category != null)
				{
					SetMapsEnabled(state, category.id);
				}
			}

			/// <summary>Adds a map read from ToXmlString's format; false if the text is not a map or the controller is not connected.</summary>
			public bool AddMapFromXml(ControllerType controllerType, int controllerId, string xml)
			{
				ControllerMap map = ControllerMap.FromXml(xml);
				if (map == null || ReInput.FindController(controllerType, controllerId) == null)
				{
					return false;
				}
				map.controllerType = controllerType;
				map.controllerId = controllerId;
				Insert(map);
				return true;
			}

			internal bool AddMapFromXml(int controllerId, string xml)
			{
				ControllerMap map = ControllerMap.FromXml(xml);
				return map != null && AddMapFromXml(map.controllerType, controllerId, xml);
			}

			/// <summary>Adds a copy of the map for the controller, replacing its map of the same category and layout.</summary>
			public bool AddMap(Controller controller, ControllerMap map)
			{
				if (controller == null || map == null)
				{
					return false;
				}
				ControllerMap copy = ControllerMap.FromXml(map.ToXmlString());
				copy.controllerType = controller.type;
				copy.controllerId = controller.id;
				copy.enabled = map.enabled;
				Insert(copy);
				return true;
			}

			private void Insert(ControllerMap map)
			{
				mapList.RemoveAll(m => m.controllerType == map.controllerType && m.controllerId == map.controllerId && m.categoryId == map.categoryId && m.layoutId == map.layoutId);
				map.id = nextMapId++;
				mapList.Add(map);
			}

			/// <summary>Removes the maps of this controller type in that category and layout.</summary>
			public void RemoveMap(ControllerType controllerType, int categoryId, int layoutId)
			{
				mapList.RemoveAll(m => m.controllerType == controllerType && m.categoryId == categoryId && m.layoutId == layoutId);
			}

			public void ClearAllMaps(bool userAssignableOnly)
			{
				mapList.RemoveAll(m => !userAssignableOnly || IsUserAssignable(m));
			}

			private static bool IsUserAssignable(ControllerMap map)
			{
				InputMapCategory category = ReInput.mapping.GetMapCategory(map.categoryId);
				return category == null || category.userAssignable;
			}

			/// <summary>Appends the element maps bound to the action on this controller type; returns how many.</summary>
			public int GetElementMapsWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps, List<ActionElementMap> results)
			{
				InputAction action = ReInput.mapping.GetAction(actionName);
				if (action == null || results == null)
				{
					return 0;
				}
				int count = 0;
				foreach (ControllerMap map in mapList)
				{
					if (map.controllerType != controllerType || (skipDisabledMaps && !map.enabled))
					{
						continue;
					}
					foreach (ActionElementMap element in map.ElementMapsWithAction(action.id))
					{
						results.Add(element);
						count++;
					}
				}
				return count;
			}
		}
	}

	/// <summary>The bindings of one controller for one map category and layout.</summary>
	public class ControllerMap
	{
		private readonly List<ActionElementMap> elements = new List<ActionElementMap>();
		private int nextElementId;

		public int id { get; internal set; }

		public int sourceMapId { get; internal set; }

		public string name { get; internal set; }

		public ControllerType controllerType { get; internal set; }

		public int controllerId { get; internal set; }

		public int categoryId { get; internal set; }

		public int layoutId { get; internal set; }

		public bool enabled { get; set; } = true;

		public Controller controller
		{
			get { return ReInput.FindController(controllerType, controllerId); }
		}

		public IEnumerable<ActionElementMap> AllMaps
		{
			get { return elements.ToList(); }
		}

		public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
		{
			return elements.Where(e => e.actionId == actionId).ToList();
		}

		public ActionElementMap GetElementMap(int elementMapId)
		{
			return elements.FirstOrDefault(e => e.id == elementMapId);
		}

		public bool DeleteElementMap(int elementMapId)
		{
			return elements.RemoveAll(e => e.id == elementMapId) > 0;
		}

		internal ActionElementMap AddElementMap(ActionElementMap element)
		{
			element.id = nextElementId++;
			element.controllerMap = this;
			elements.Add(element);
			return element;
		}

		/// <summary>
		/// &lt;ControllerMap controllerType categoryId layoutId sourceMapId name&gt; with one
		/// &lt;ActionElementMap actionId actionName elementType elementIdentifierId elementIdentifierName
		/// axisRange axisContribution keyboardKey invert/&gt; per binding. Read back, the action may be given by
		/// actionName alone and the element by keyboardKey (keyboard) or elementIdentifierName alone.
		/// </summary>
		public string ToXmlString()
		{
			XElement root = new XElement("ControllerMap",
				new XAttribute("controllerType", controllerType),
				new XAttribute("categoryId", categoryId),
				new XAttribute("layoutId", layoutId),
				new XAttribute("sourceMapId", sourceMapId),
				new XAttribute("name", name ?? string.Empty));
			foreach (ActionElementMap e in elements)
			{
				InputAction action = ReInput.mapping.GetAction(e.actionId);
				root.Add(new XElement("ActionElementMap",
					new XAttribute("actionId", e.actionId),
					new XAttribute("actionName", action != null ? action.name : string.Empty),
					new XAttribute("elementType", e.elementType),
					new XAttribute("elementIdentifierId", e.elementIdentifierId),
					new XAttribute("elementIdentifierName", e.elementIdentifierName ?? string.Empty),
					new XAttribute("axisRange", e.axisRange),
					new XAttribute("axisContribution", e.axisContribution),
					new XAttribute("keyboardKey", e.keyCode),
					new XAttribute("invert", e.invert)));
			}
			return root.ToString();
		}

		internal static ControllerMap FromXml(string xml)
		{
			XElement root;
			try
			{
				root = XElement.Parse(xml ?? string.Empty);
			}
			catch (System.Xml.XmlException)
			{
				return null;
			}
			if (root.Name.LocalName != "ControllerMap")
			{
				return null;
			}
			ControllerMap map = new ControllerMap
			{
				controllerType = Enum<ControllerType>(root, "controllerType"),
				categoryId = Int(root, "categoryId"),
				layoutId = Int(root, "layoutId"),
				sourceMapId = Int(root, "sourceMapId"),
				name = (string)root.Attribute("name")
			};
			foreach (XElement e in root.Elements("ActionElementMap"))
			{
				string actionName = (string)e.Attribute("actionName");
				int actionId = Int(e, "actionId");
				if (!string.IsNullOrEmpty(actionName))
				{
					InputActionType type = Enum<ControllerElementType>(e, "elementType") == ControllerElementType.Axis ? InputActionType.Axis : InputActionType.Button;
					actionId = ReInput.mapping.Require(actionName, type).id;
				}
				ControllerElement element = e.Attribute("keyboardKey") != null && map.controllerType == ControllerType.Keyboard
					? ControllerElement.Find(ControllerType.Keyboard, (int)Enum<KeyCode>(e, "keyboardKey"))
					: e.Attribute("elementIdentifierName") != null ? ControllerElement.Find(map.controllerType, (string)e.Attribute("elementIdentifierName")) : ControllerElement.Find(map.controllerType, Int(e, "elementIdentifierId"));
				map.AddElementMap(new ActionElementMap
				{
					actionId = actionId,
					elementType = element != null ? element.type : Enum<ControllerElementType>(e, "elementType"),
					elementIdentifierId = element != null ? element.id : Int(e, "elementIdentifierId"),
					elementIdentifierName = element != null ? element.name : (string)e.Attribute("elementIdentifierName"),
					axisRange = Enum<AxisRange>(e, "axisRange"),
					axisContribution = Enum<Pole>(e, "axisContribution"),
					keyCode = Enum<KeyCode>(e, "keyboardKey"),
					invert = string.Equals((string)e.Attribute("invert"), "true", StringComparison.OrdinalIgnoreCase)
				});
			}
			return map;
		}

		private static int Int(XElement e, string name)
		{
			int value;
			return int.TryParse((string)e.Attribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		private static T Enum<T>(XElement e, string name) where T : struct
		{
			T value;
			return System.Enum.TryParse((string)e.Attribute(name), out value) ? value : default(T);
		}
	}

	/// <summary>One binding: an action on one element (key, button or axis) of a controller.</summary>
	public class ActionElementMap
	{
		public int id { get; internal set; }

		public int actionId { get; internal set; }

		public ControllerMap controllerMap { get; internal set; }

		public ControllerElementType elementType { get; internal set; }

		public int elementIdentifierId { get; internal set; }

		public string elementIdentifierName { get; internal set; }

		public AxisRange axisRange { get; internal set; }

		public Pole axisContribution { get; internal set; }

		public KeyCode keyCode { get; internal set; }

		public bool invert { get; internal set; }

		/// <summary>The element's input as this binding gives it to the action: a half-axis range keeps that half,
		/// invert flips it, a negative contribution pushes the action down.</summary>
		internal float Value(Controller controller)
		{
			ControllerElement element = ControllerElement.Find(controllerMap.controllerType, elementIdentifierId);
			float value = element == null ? 0f : element.Value(controller);
			bool fullAxis = elementType == ControllerElementType.Axis && axisRange == AxisRange.Full;
			if (elementType == ControllerElementType.Axis && !fullAxis)
			{
				value = Mathf.Max(axisRange == AxisRange.Positive ? value : -value, 0f);
			}
			if (invert)
			{
				value = -value;
			}
			return !fullAxis && axisContribution == Pole.Negative ? -value : value;
		}

		public string actionDescriptiveName
		{
			get
			{
				InputAction action = ReInput.mapping.GetAction(actionId);
				return action != null ? action.descriptiveName : string.Empty;
			}
		}

		/// <summary>Whether a settings row for the given range shows this binding: a full row shows
		/// full-range bindings; a positive or negative row shows the bindings that push that way.</summary>
		public bool ShowInField(AxisRange fieldAxisRange)
		{
			if (fieldAxisRange == AxisRange.Full)
			{
				return elementType != ControllerElementType.Axis || axisRange == AxisRange.Full;
			}
			if (elementType == ControllerElementType.Axis && axisRange == AxisRange.Full)
			{
				return false;
			}
			Pole wanted = fieldAxisRange == AxisRange.Positive ? Pole.Positive : Pole.Negative;
			return axisContribution == wanted;
		}
	}
}
