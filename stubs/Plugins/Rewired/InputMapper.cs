// Stand-in for Rewired: InputMapper listens for the next element pressed in UnityEngine.Input on the map's controller and binds it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	/// <summary>The element a listening InputMapper received.</summary>
	public struct ControllerPollingInfo
	{
		public ControllerType controllerType;
		public ControllerElementType elementType;
		public int elementIdentifierId;
		public string elementIdentifierName;
		public KeyCode keyboardKey;
		public Pole axisPole;
	}

	public class ControllerElementIdentifier
	{
		public int id { get; internal set; }

		public string name { get; internal set; }

		public string positiveName { get; internal set; }

		public string negativeName { get; internal set; }

		public ControllerElementType elementType { get; internal set; }
	}

	/// <summary>The binding the mapper is about to make.</summary>
	public class ElementAssignmentConflictCheck
	{
		public ControllerMap controllerMap { get; internal set; }

		public InputAction action { get; internal set; }

		public ControllerElementIdentifier elementIdentifier { get; internal set; }

		public ControllerElementType elementType { get; internal set; }

		public AxisRange axisRange { get; internal set; }

		public Pole axisContribution { get; internal set; }

		public KeyCode keyboardKey { get; internal set; }
	}

	/// <summary>An existing binding on the same element.</summary>
	public class ElementAssignmentConflictInfo
	{
		public ControllerMap controllerMap { get; internal set; }

		public InputAction action { get; internal set; }

		public ActionElementMap elementMap { get; internal set; }
	}

	public class InputMapper
	{
		public enum ConflictResponse
		{
			Cancel, Replace, Add, Ignore
		}

		public class Options
		{
			public float timeout = 5f;
			public bool ignoreMouseXAxis = true;
			public bool ignoreMouseYAxis = true;
			public bool allowKeyboardModifierKeyAsPrimary;
			public float holdDurationToMapKeyboardModifierKeyAsPrimary;
			public bool checkForConflicts = true;
			public Predicate<ControllerPollingInfo> isElementAllowedCallback;
		}

		public class Context
		{
			public int actionId;
			public AxisRange actionRange;
			public ControllerMap controllerMap;
			public ActionElementMap actionElementMapToReplace;
		}

		public class InputMappedEventData
		{
			public ActionElementMap actionElementMap { get; internal set; }

			public ControllerMap controllerMap { get; internal set; }
		}

		public class StoppedEventData
		{
			public InputMapper inputMapper { get; internal set; }
		}

		public class ConflictFoundEventData
		{
			public ElementAssignmentConflictCheck assignment { get; internal set; }

			public IList<ElementAssignmentConflictInfo> conflicts { get; internal set; }

			public Action<ConflictResponse> responseCallback { get; internal set; }
		}

		private Context context;
		private float startTime;
		private readonly Dictionary<KeyCode, float> modifierHeldSince = new Dictionary<KeyCode, float>();
		private static readonly KeyCode[] modifierKeys = { KeyCode.LeftShift, KeyCode.RightShift, KeyCode.LeftControl, KeyCode.RightControl, KeyCode.LeftAlt, KeyCode.RightAlt, KeyCode.LeftCommand, KeyCode.RightCommand };

		public Options options { get; set; } = new Options();

		public bool isRunning
		{
			get { return context != null; }
		}

		public event Action<InputMappedEventData> InputMappedEvent;

		public event Action<StoppedEventData> StoppedEvent;

		public event Action<ConflictFoundEventData> ConflictFoundEvent;

		public bool Start(Context mappingContext)
		{
			if (mappingContext == null || mappingContext.controllerMap == null || ReInput.mapping.GetAction(mappingContext.actionId) == null)
			{
				return false;
			}
			if (context == null)
			{
				EngineLoop.OnUpdate += Poll;
			}
			context = mappingContext;
			startTime = Time.unscaledTime;
			modifierHeldSince.Clear();
			return true;
		}

		public void Stop()
		{
			if (context == null)
			{
				return;
			}
			context = null;
			EngineLoop.OnUpdate -= Poll;
			StoppedEvent?.Invoke(new StoppedEventData { inputMapper = this });
		}

		public void RemoveAllEventListeners()
		{
			InputMappedEvent = null;
			StoppedEvent = null;
			ConflictFoundEvent = null;
		}

		/// <summary>Each frame while listening: stops at the timeout (0: none), else maps the first element pressed on the map's controller.</summary>
		private void Poll()
		{
			Controller controller = context == null ? null : context.controllerMap.controller;
			if (context != null && options.timeout > 0f && Time.unscaledTime - startTime >= options.timeout)
			{
				Stop();
			}
			if (context == null || controller == null)
			{
				return;
			}
			foreach (ControllerElement element in ControllerElement.Of(controller.type))
			{
				float value = element.Value(controller);
				if (Pressed(controller, element, value))
				{
					Map(new ControllerPollingInfo
					{
						controllerType = controller.type,
						elementType = element.type,
						elementIdentifierId = element.id,
						elementIdentifierName = element.name,
						keyboardKey = controller.type == ControllerType.Keyboard ? element.key : KeyCode.None,
						axisPole = value < 0f ? Pole.Negative : Pole.Positive
					});
					return;
				}
			}
		}

		/// <summary>An axis pushed past half way, a button pressed this frame; a modifier key alone only when allowed and held long enough.</summary>
		private bool Pressed(Controller controller, ControllerElement element, float value)
		{
			if (element.type == ControllerElementType.Axis)
			{
				bool ignored = controller.type == ControllerType.Mouse && (element.id == 0 && options.ignoreMouseXAxis || element.id == 1 && options.ignoreMouseYAxis);
				return !ignored && Mathf.Abs(value) >= 0.5f;
			}
			if (controller.type != ControllerType.Keyboard || Array.IndexOf(modifierKeys, element.key) < 0)
			{
				return element.PressedThisFrame(controller);
			}
			float since;
			if (!options.allowKeyboardModifierKeyAsPrimary || value == 0f)
			{
				modifierHeldSince.Remove(element.key);
				return false;
			}
			if (!modifierHeldSince.TryGetValue(element.key, out since))
			{
				modifierHeldSince[element.key] = since = Time.unscaledTime;
			}
			return Time.unscaledTime - since >= options.holdDurationToMapKeyboardModifierKeyAsPrimary;
		}

		private static Player Owner(ControllerMap map)
		{
			return ReInput.players.AllPlayers.FirstOrDefault(p => p.controllers.maps.GetAllMaps().Contains(map)) ?? ReInput.players.GetPlayer(0);
		}

		/// <summary>
		/// The element is checked by isElementAllowedCallback; bindings of the same element in the player's maps of
		/// that controller type and map category (any layout) are conflicts, which go to ConflictFoundEvent for a
		/// response; otherwise (or on Replace/Add) the binding is made and the mapper stops.
		/// </summary>
		private void Map(ControllerPollingInfo info)
		{
			if (options.isElementAllowedCallback != null && !options.isElementAllowedCallback(info))
			{
				return;
			}
			if (context == null)
			{
				return;
			}
			Context current = context;
			InputAction action = ReInput.mapping.GetAction(current.actionId);
			ControllerElementType elementType = info.elementType;
			AxisRange range = elementType != ControllerElementType.Axis ? AxisRange.Positive : current.actionRange == AxisRange.Full ? AxisRange.Full : info.axisPole == Pole.Negative ? AxisRange.Negative : AxisRange.Positive;
			Pole contribution = current.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
			ElementAssignmentConflictCheck assignment = new ElementAssignmentConflictCheck
			{
				controllerMap = current.controllerMap,
				action = action,
				elementIdentifier = new ControllerElementIdentifier { id = info.elementIdentifierId, name = info.elementIdentifierName, positiveName = info.elementIdentifierName + " +", negativeName = info.elementIdentifierName + " -", elementType = elementType },
				elementType = elementType,
				axisRange = range,
				axisContribution = contribution,
				keyboardKey = info.keyboardKey
			};
			List<ElementAssignmentConflictInfo> conflicts = new List<ElementAssignmentConflictInfo>();
			if (options.checkForConflicts)
			{
				// Only the maps of the player who owns the context's map are searched for
				// conflicts, falling back to player 0 when no player owns it. Rewired can also
				// check other players' maps through options that this stub lacks.
				foreach (ControllerMap map in Owner(current.controllerMap).controllers.maps.GetAllMaps(current.controllerMap.controllerType).Where(m => m.categoryId == current.controllerMap.categoryId))
				{
					foreach (ActionElementMap element in map.AllMaps)
					{
						if (element == current.actionElementMapToReplace || element.elementIdentifierId != info.elementIdentifierId || element.elementType != elementType)
						{
							continue;
						}
						if (elementType == ControllerElementType.Axis && element.axisRange != AxisRange.Full && range != AxisRange.Full && element.axisRange != range)
						{
							continue;
						}
						conflicts.Add(new ElementAssignmentConflictInfo { controllerMap = map, action = ReInput.mapping.GetAction(element.actionId), elementMap = element });
					}
				}
			}
			// With no listener on ConflictFoundEvent, the binding is made as it would be with Add.
			// Rewired instead applies its Options.defaultActionWhenConflictFound, which this stub
			// does not have.
			if (conflicts.Count == 0 || ConflictFoundEvent == null)
			{
				Assign(current, assignment);
				return;
			}
			ConflictFoundEvent(new ConflictFoundEventData
			{
				assignment = assignment,
				conflicts = conflicts,
				responseCallback = response =>
				{
					if (context != current)
					{
						return;
					}
					switch (response)
					{
						case ConflictResponse.Replace:
							foreach (ElementAssignmentConflictInfo conflict in conflicts)
							{
								conflict.controllerMap.DeleteElementMap(conflict.elementMap.id);
							}
							Assign(current, assignment);
							break;
						case ConflictResponse.Add:
						case ConflictResponse.Ignore:
							Assign(current, assignment);
							break;
						default:
							Stop();
							break;
					}
				}
			});
		}

		private void Assign(Context current, ElementAssignmentConflictCheck assignment)
		{
			ControllerMap map = current.controllerMap;
			if (current.actionElementMapToReplace != null)
			{
				map.DeleteElementMap(current.actionElementMapToReplace.id);
			}
			// The stub binds one key, button or axis with no modifier keys. Rewired's
			// ActionElementMap can also hold keyboard modifier keys, which it maps when
			// allowKeyboardKeysWithModifiers is set; this stub has neither.
			ActionElementMap element = map.AddElementMap(new ActionElementMap
			{
				actionId = current.actionId,
				elementType = assignment.elementType,
				elementIdentifierId = assignment.elementIdentifier.id,
				elementIdentifierName = assignment.elementIdentifier.name,
				axisRange = assignment.axisRange,
				axisContribution = assignment.axisContribution,
				keyCode = assignment.keyboardKey
			});
			InputMappedEvent?.Invoke(new InputMappedEventData { actionElementMap = element, controllerMap = map });
			Stop();
		}
	}
}
