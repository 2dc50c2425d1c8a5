// Stand-in for Rewired: players, actions, layouts and controllers; keyboard, mouse and pads are read from UnityEngine.Input, pads are plugged in by a test's call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType
	{
		Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20
	}

	public enum AxisRange
	{
		Full = 0, Positive = 1, Negative = 2
	}

	public enum Pole
	{
		Positive = 0, Negative = 1
	}

	public enum InputActionType
	{
		Axis = 0, Button = 1
	}

	public enum ControllerElementType
	{
		Axis = 0, Button = 1
	}

	public interface IControllerTemplate
	{
	}

	public interface IControllerTemplateAxis
	{
	}

	public class InputAction
	{
		public int id { get; internal set; }

		public string name { get; internal set; }

		public InputActionType type { get; internal set; }

		public string descriptiveName { get; internal set; }

		public string positiveDescriptiveName { get; internal set; }

		public string negativeDescriptiveName { get; internal set; }

		public int categoryId { get; internal set; }

		public bool userAssignable { get; internal set; } = true;

		public bool visible { get; internal set; } = true;
	}

	public class InputLayout
	{
		public int id { get; internal set; }

		public string name { get; internal set; }

		public string descriptiveName { get; internal set; }
	}

	public class InputMapCategory
	{
		public int id { get; internal set; }

		public string name { get; internal set; }

		public string descriptiveName { get; internal set; }

		public bool userAssignable { get; internal set; } = true;
	}

	public class ControllerStatusChangedEventArgs : EventArgs
	{
		public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
		{
			this.name = name;
			this.controllerId = controllerId;
			this.controllerType = controllerType;
		}

		public string name { get; private set; }

		public int controllerId { get; private set; }

		public ControllerType controllerType { get; private set; }
	}

	/// <summary>
	/// An element of a controller and what drives it in UnityEngine.Input. Keyboard: one button per KeyCode
	/// (id = the KeyCode's value). Mouse: axes 0-2 ("Mouse X", "Mouse Y", "Mouse ScrollWheel"), buttons 3-7
	/// (Mouse0-Mouse4). Joystick: axes 0-5 read from the axis of the element's name ("Left Stick X"...), buttons
	/// 6-19 (JoystickButton0-13, or JoystickNButton0-13 for the Nth connected pad).
	/// </summary>
	internal sealed class ControllerElement
	{
		internal static readonly List<ControllerElement> keyboard = Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>()
			.Where(k => k > KeyCode.None && k < KeyCode.Mouse0).Distinct().Select(k => Button((int)k, KeyName(k), k)).ToList();
		internal static readonly List<ControllerElement> mouse = new List<ControllerElement>
		{
			Axis(0, "Mouse Horizontal", "Mouse X"), Axis(1, "Mouse Vertical", "Mouse Y"), Axis(2, "Mouse Wheel", "Mouse ScrollWheel"),
			Button(3, "Left Mouse Button", KeyCode.Mouse0), Button(4, "Right Mouse Button", KeyCode.Mouse1), Button(5, "Mouse Button 3", KeyCode.Mouse2),
			Button(6, "Mouse Button 4", KeyCode.Mouse3), Button(7, "Mouse Button 5", KeyCode.Mouse4)
		};
		internal static readonly List<ControllerElement> joystick = new[] { "Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "Left Trigger", "Right Trigger" }
			.Select((name, i) => Axis(i, name, name))
			.Concat(new[] { "A", "B", "X", "Y", "Left Shoulder", "Right Shoulder", "Back", "Start", "Left Stick Button", "Right Stick Button", "D-Pad Up", "D-Pad Down", "D-Pad Left", "D-Pad Right" }
			.Select((name, i) => Button(6 + i, name, KeyCode.JoystickButton0 + i))).ToList();

		public int id;
		public string name;
		public ControllerElementType type;
		public KeyCode key;
		public string axis;

		private static ControllerElement Axis(int id, string name, string axis)
		{
			return new ControllerElement { id = id, name = name, type = ControllerElementType.Axis, axis = axis };
		}

		private static ControllerElement Button(int id, string name, KeyCode key)
		{
			return new ControllerElement { id = id, name = name, type = ControllerElementType.Button, key = key };
		}

		private static string KeyName(KeyCode key)
		{
			string name = key.ToString();
			return name.StartsWith("Alpha") ? name.Substring(5) : Regex.Replace(name, "(?<=[a-z])(?=[A-Z0-9])", " ");
		}

		internal static List<ControllerElement> Of(ControllerType type)
		{
			return type == ControllerType.Keyboard ? keyboard : type == ControllerType.Mouse ? mouse : type == ControllerType.Joystick ? joystick : new List<ControllerElement>();
		}

		internal static ControllerElement Find(ControllerType type, int id)
		{
			return Of(type).FirstOrDefault(e => e.id == id);
		}

		internal static ControllerElement Find(ControllerType type, string name)
		{
			return Of(type).FirstOrDefault(e => e.name == name);
		}

		private KeyCode KeyOf(Controller controller)
		{
			int index = controller is Joystick ? ReInput.joysticks.IndexOf((Joystick)controller) : -1;
			return index >= 0 && index < 8 ? KeyCode.Joystick1Button0 + index * 20 + (key - KeyCode.JoystickButton0) : key;
		}

		/// <summary>The axis value, or 1 while the button is held.</summary>
		internal float Value(Controller controller)
		{
			if (type == ControllerElementType.Axis)
			{
				return Input.GetAxisRaw(axis);
			}
			return Input.GetKey(key) || controller is Joystick && Input.GetKey(KeyOf(controller)) ? 1f : 0f;
		}

		internal bool PressedThisFrame(Controller controller)
		{
			return Input.GetKeyDown(key) || controller is Joystick && Input.GetKeyDown(KeyOf(controller));
		}
	}

	/// <summary>A device. Keyboard and mouse always exist; joysticks only when a test connects one.</summary>
	public class Controller
	{
		public int id { get; internal set; }

		public string name { get; internal set; }

		public string hardwareName { get; internal set; }

		public ControllerType type { get; internal set; }

		public Guid hardwareTypeGuid { get; internal set; }

		public bool isConnected { get; internal set; } = true;

		/// <summary>
		/// Setting this only stores the flag. The InputMapper here polls a controller whether or
		/// not it is enabled, while Rewired gives no input from a disabled controller.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class Keyboard : Controller
	{
	}

	public class Mouse : Controller
	{
	}

	public class Joystick : Controller
	{
	}

	public class CustomController : Controller
	{
	}

	/// <summary>Per-player sensitivities of axes.</summary>
	public class InputBehavior
	{
		public int id { get; internal set; }

		public string name { get; internal set; }

		public float mouseXYAxisSensitivity { get; set; } = 1f;

		public float mouseOtherAxisSensitivity { get; set; } = 1f;

		public float joystickAxisSensitivity { get; set; } = 1f;

		public float customControllerAxisSensitivity { get; set; } = 1f;
	}

	/// <summary>
	/// The entry point. The input configuration (actions, map categories, layouts, the maps every player starts
	/// with) is read from Resources/Rewired/InputManager.json when present:
	/// { "actions": [ { "id", "name", "type": "Axis"|"Button", "descriptiveName", "positiveDescriptiveName",
	/// "negativeDescriptiveName", "categoryId" } ], "mapCategories": [ { "id", "name", "userAssignable" } ],
	/// "layouts": { "Keyboard": [ { "id", "name" } ], "Mouse": [...], "Joystick": [...] },
	/// "playerMaps": [ "Resources path of a map in ControllerMap.ToXmlString's format", ... ] }.
	/// Layout "Default" (0) and map category "Default" (0) always exist. An action a player reads by a name
	/// the file does not list is added then, with the type of that read. A reset of the player loop forgets
	/// players, maps and joysticks.
	/// </summary>
	public static class ReInput
	{
		private static PlayerHelper playerHelper;
		private static MappingHelper mappingHelper;
		private static UserDataStore dataStore;
		internal static readonly Keyboard keyboard = new Keyboard { id = 0, name = "Keyboard", hardwareName = "Keyboard", type = ControllerType.Keyboard };
		internal static readonly Mouse mouse = new Mouse { id = 0, name = "Mouse", hardwareName = "Mouse", type = ControllerType.Mouse };
		internal static readonly List<Joystick> joysticks = new List<Joystick>();
		private static int nextJoystickId;

		static ReInput()
		{
			EngineLoop.OnReset += Reset;
			EngineLoop.OnEndOfFrame += () => playerHelper?.AllPlayers.ToList().ForEach(player => player.EndFrame());
		}

		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		/// <summary>
		/// Always true here. In Rewired it stays false until the Rewired Input Manager has
		/// initialized, so code that waits for readiness never waits in this stub.
		/// </summary>
		public static bool isReady
		{
			get { return true; }
		}

		public static PlayerHelper players
		{
			get { return playerHelper ?? (playerHelper = new PlayerHelper()); }
		}

		public static MappingHelper mapping
		{
			get { return mappingHelper ?? (mappingHelper = new MappingHelper()); }
		}

		public static UserDataStore userDataStore
		{
			get { return dataStore ?? (dataStore = new UserDataStore()); }
		}

		/// <summary>Stand-in only: plugs in a pad; each player gets its start maps for it and the maps saved for pads, then ControllerConnectedEvent is raised.</summary>
		public static Joystick ConnectJoystick(string name, Guid hardwareTypeGuid)
		{
			Joystick joystick = new Joystick { id = nextJoystickId++, name = name, hardwareName = name, type = ControllerType.Joystick, hardwareTypeGuid = hardwareTypeGuid };
			joysticks.Add(joystick);
			foreach (Player player in players.AllPlayers)
			{
				player.controllers.maps.AddStartMaps(joystick);
			}
			userDataStore.LoadJoystickMaps(joystick);
			ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(name, joystick.id, ControllerType.Joystick));
			return joystick;
		}

		/// <summary>Stand-in only: unplugs a pad; its maps are dropped and ControllerDisconnectedEvent is raised.</summary>
		public static void DisconnectJoystick(Joystick joystick)
		{
			if (!joysticks.Remove(joystick))
			{
				return;
			}
			joystick.isConnected = false;
			foreach (Player player in players.AllPlayers)
			{
				player.controllers.maps.RemoveMaps(joystick);
			}
			ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick.name, joystick.id, ControllerType.Joystick));
		}

		/// <summary>Stand-in only: forgets players, actions, layouts, joysticks and the loaded configuration.</summary>
		public static void Reset()
		{
			playerHelper = null;
			mappingHelper = null;
			dataStore = null;
			joysticks.Clear();
			nextJoystickId = 0;
		}

		internal static Controller FindController(ControllerType type, int id)
		{
			switch (type)
			{
				case ControllerType.Keyboard:
					return id == 0 ? keyboard : null;
				case ControllerType.Mouse:
					return id == 0 ? mouse : null;
				case ControllerType.Joystick:
					return joysticks.FirstOrDefault(j => j.id == id);
				default:
					return null;
			}
		}

		public sealed class PlayerHelper
		{
			private readonly List<Player> players = new List<Player>();

			/// <summary>
			/// Only player 0, named Player0, and the system player are built, whatever the
			/// configuration file lists, while Rewired creates every player defined in its Input
			/// Manager.
			/// </summary>
			internal PlayerHelper()
			{
				SystemPlayer = new Player(9999999, "SYSTEM");
				Player player = new Player(0, "Player0");
				players.Add(player);
				player.controllers.maps.AddStartMaps(keyboard);
				player.controllers.maps.AddStartMaps(mouse);
			}

			public Player SystemPlayer { get; private set; }

			public IList<Player> AllPlayers
			{
				get { return players.Concat(new[] { SystemPlayer }).ToList(); }
			}

			public Player GetPlayer(int playerId)
			{
				if (playerId == SystemPlayer.id)
				{
					return SystemPlayer;
				}
				return players.FirstOrDefault(p => p.id == playerId);
			}

			public Player GetPlayer(string name)
			{
				return AllPlayers.FirstOrDefault(p => p.name == name);
			}
		}

		public sealed class MappingHelper
		{
			private readonly List<InputAction> actions = new List<InputAction>();
			private readonly List<InputMapCategory> categories = new List<InputMapCategory>();
			private readonly Dictionary<ControllerType, List<InputLayout>> layouts = new Dictionary<ControllerType, List<InputLayout>>();
			internal readonly List<string> startMaps = new List<string>();

			internal MappingHelper()
			{
				Load();
				if (!categories.Any(c => c.id == 0))
				{
					categories.Insert(0, new InputMapCategory { id = 0, name = "Default", descriptiveName = "Default" });
				}
				foreach (ControllerType type in Enum.GetValues(typeof(ControllerType)))
				{
					List<InputLayout> list = Layouts(type);
					if (!list.Any(l => l.id == 0))
					{
						list.Insert(0, new InputLayout { id = 0, name = "Default", descriptiveName = "Default" });
					}
				}
			}

			public IEnumerable<InputAction> Actions
			{
				get { return actions; }
			}

			public IEnumerable<InputLayout> KeyboardLayouts
			{
				get { return Layouts(ControllerType.Keyboard); }
			}

			public InputAction GetAction(string actionName)
			{
				return actions.FirstOrDefault(a => a.name == actionName);
			}

			public InputAction GetAction(int actionId)
			{
				return actions.FirstOrDefault(a => a.id == actionId);
			}

			public InputLayout GetLayout(ControllerType controllerType, string name)
			{
				return Layouts(controllerType).FirstOrDefault(l => l.name == name);
			}

			public InputLayout GetLayout(ControllerType controllerType, int layoutId)
			{
				return Layouts(controllerType).FirstOrDefault(l => l.id == layoutId);
			}

			public InputMapCategory GetMapCategory(string name)
			{
				return categories.FirstOrDefault(c => c.name == name);
			}

			public InputMapCategory GetMapCategory(int id)
			{
				return categories.FirstOrDefault(c => c.id == id);
			}

			internal List<InputLayout> Layouts(ControllerType type)
			{
				List<InputLayout> list;
				if (!layouts.TryGetValue(type, out list))
				{
					list = new List<InputLayout>();
					layouts.Add(type, list);
				}
				return list;
			}

			/// <summary>The action of that name; one the configuration does not list is added with the given type.</summary>
			internal InputAction Require(string actionName, InputActionType type)
			{
				InputAction action = GetAction(actionName);
				if (action == null && !string.IsNullOrEmpty(actionName))
				{
					action = new InputAction
					{
						id = actions.Count == 0 ? 0 : actions.Max(a => a.id) + 1,
						name = actionName,
						type = type,
						descriptiveName = actionName,
						positiveDescriptiveName = actionName,
						negativeDescriptiveName = actionName
					};
					actions.Add(action);
				}
				return action;
			}

			private void Load()
			{
				string path = Path.Combine(Resources.root, "Rewired", "InputManager.json");
				if (!File.Exists(path))
				{
					return;
				}
				using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
				{
					JsonElement root = document.RootElement;
					JsonElement list;
					if (root.TryGetProperty("actions", out list))
					{
						foreach (JsonElement a in list.EnumerateArray())
						{
							string name = Text(a, "name", null);
							InputAction action = new InputAction
							{
								id = Number(a, "id", actions.Count),
								name = name,
								type = Text(a, "type", "Button") == "Axis" ? InputActionType.Axis : InputActionType.Button,
								descriptiveName = Text(a, "descriptiveName", name),
								positiveDescriptiveName = Text(a, "positiveDescriptiveName", name),
								negativeDescriptiveName = Text(a, "negativeDescriptiveName", name),
								categoryId = Number(a, "categoryId", 0)
							};
							actions.Add(action);
						}
					}
					if (root.TryGetProperty("mapCategories", out list))
					{
						foreach (JsonElement c in list.EnumerateArray())
						{
							string name = Text(c, "name", null);
							JsonElement assignable;
							categories.Add(new InputMapCategory { id = Number(c, "id", categories.Count), name = name, descriptiveName = Text(c, "descriptiveName", name),
								userAssignable = !c.TryGetProperty("userAssignable", out assignable) || assignable.ValueKind != JsonValueKind.False });
						}
					}
					if (root.TryGetProperty("layouts", out list))
					{
						foreach (JsonProperty byType in list.EnumerateObject())
						{
							ControllerType type;
							if (!Enum.TryParse(byType.Name, out type))
							{
								continue;
							}
							foreach (JsonElement l in byType.Value.EnumerateArray())
							{
								string name = Text(l, "name", null);
								Layouts(type).Add(new InputLayout { id = Number(l, "id", Layouts(type).Count), name = name, descriptiveName = Text(l, "descriptiveName", name) });
							}
						}
					}
					if (root.TryGetProperty("playerMaps", out list))
					{
						foreach (JsonElement m in list.EnumerateArray())
						{
							TextAsset map = Resources.Load<TextAsset>(m.GetString());
							if (map != null)
							{
								startMaps.Add(map.text);
							}
						}
					}
				}
			}

			private static string Text(JsonElement e, string property, string fallback)
			{
				JsonElement value;
				return e.TryGetProperty(property, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : fallback;
			}

			private static int Number(JsonElement e, string property, int fallback)
			{
				JsonElement value;
				return e.TryGetProperty(property, out value) && value.ValueKind == JsonValueKind.Number ? value.GetInt32() : fallback;
			}
		}
	}

	/// <summary>Saves the players' maps to PlayerPrefs and loads them back; saved pad maps wait for a pad to be plugged in.</summary>
	public class UserDataStore
	{
		private const string PrefsKey = "RewiredUserData";
		private readonly List<string> joystickParts = new List<string>();

		public void Save()
		{
			List<string> parts = new List<string>();
			foreach (Player player in ReInput.players.AllPlayers)
			{
				foreach (ControllerMap map in player.controllers.maps.GetAllMaps())
				{
					parts.Add(player.id + "|" + map.controllerId + "|" + map.ToXmlString());
				}
			}
			if (ReInput.joysticks.Count == 0)
			{
				parts.AddRange(joystickParts);
			}
			PlayerPrefs.SetString(PrefsKey, string.Join("\u001e", parts));
			PlayerPrefs.Save();
		}

		/// <summary>Replaces the players' maps with the saved ones, if anything was saved.</summary>
		public void Load()
		{
			if (!PlayerPrefs.HasKey(PrefsKey))
			{
				return;
			}
			string saved = PlayerPrefs.GetString(PrefsKey, string.Empty);
			foreach (Player player in ReInput.players.AllPlayers)
			{
				player.controllers.maps.ClearAllMaps(false);
			}
			joystickParts.Clear();
			foreach (string part in saved.Split('\u001e'))
			{
				string[] fields = part.Split(new[] { '|' }, 3);
				int playerId;
				int controllerId;
				if (fields.Length < 3 || !int.TryParse(fields[0], out playerId) || !int.TryParse(fields[1], out controllerId))
				{
					continue;
				}
				Player player = ReInput.players.GetPlayer(playerId);
				if (player != null && !player.controllers.maps.AddMapFromXml(controllerId, fields[2]) && ControllerMap.FromXml(fields[2])?.controllerType == ControllerType.Joystick)
				{
					joystickParts.Add(part);
				}
			}
		}

		internal void LoadJoystickMaps(Joystick joystick)
		{
			foreach (string part in joystickParts)
			{
				string[] fields = part.Split(new[] { '|' }, 3);
				int playerId;
				Player player = int.TryParse(fields[0], out playerId) ? ReInput.players.GetPlayer(playerId) : null;
				player?.controllers.maps.AddMapFromXml(ControllerType.Joystick, joystick.id, fields[2]);
			}
		}
	}
}
