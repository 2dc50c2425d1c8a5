// Stand-in for Rewired: players, actions, layouts and controllers; no devices are connected, input comes from test setters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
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

	/// <summary>A device. Keyboard and mouse always exist; joysticks only when a test connects one.</summary>
	public class Controller
	{
		public int id { get; internal set; }

		public string name { get; internal set; }

		public string hardwareName { get; internal set; }

		public ControllerType type { get; internal set; }

		public Guid hardwareTypeGuid { get; internal set; }

		public bool isConnected { get; internal set; } = true;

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
	/// The entry point. The input configuration (actions, map categories, layouts) is read from
	/// Resources/Rewired/InputManager.json when present:
	/// { "actions": [ { "id", "name", "type": "Axis"|"Button", "descriptiveName", "positiveDescriptiveName",
	/// "negativeDescriptiveName", "categoryId" } ], "mapCategories": [ { "id", "name" } ],
	/// "layouts": { "Keyboard": [ { "id", "name" } ], "Mouse": [...], "Joystick": [...] } }.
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
		}

		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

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

			internal PlayerHelper()
			{
				SystemPlayer = new Player(9999999, "SYSTEM");
				players.Add(new Player(0, "Player0"));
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
							categories.Add(new InputMapCategory { id = Number(c, "id", categories.Count), name = name, descriptiveName = Text(c, "descriptiveName", name) });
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

	/// <summary>Saves the players' maps to PlayerPrefs and loads them back.</summary>
	public class UserDataStore
	{
		private const string PrefsKey = "RewiredUserData";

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
				if (player != null)
				{
					player.controllers.maps.AddMapFromXml(controllerId, fields[2]);
				}
			}
		}
	}
}
