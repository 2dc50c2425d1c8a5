// Stand-in for Rewired: InputMapper listens for the next pressed element and binds it; with no devices, tests feed the press.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	/// <summary>The element a listening InputMapper received.</summary>
	public struct ControllerPollingInfo
	{
		public bool success;
		public int playerId;
		public int controllerId;
		public ControllerType controllerType;
		public ControllerElementType elementType;
		public int elementIndex;
		public int elementIdentifierId;
		public string elementIdentifierName;
		public KeyCode keyboardKey;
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
			context = mappingContext;
			return true;
		}

		public void Stop()
		{
			if (context == null)
			{
				return;
			}
			context = null;
			StoppedEvent?.Invoke(new StoppedEventData { inputMapper = this });
		}

		public void RemoveAllEventListeners()
		{
			InputMappedEvent = null;
			StoppedEvent = null;
			ConflictFoundEvent = null;
		}

		/// <summary>
		/// Stand-in only: the element pressed while listening. It is checked by isElementAllowedCallback;
		/// bindings of the same element in the player's maps of that controller type are conflicts, which go to
		/// ConflictFoundEvent for a response; otherwise (or on Replace/Add) the binding is made and the mapper stops.
		/// </summary>
		public void SimulateInput(ControllerPollingInfo info)
		{
			if (context == null)
			{
				return;
			}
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
			AxisRange range = elementType == ControllerElementType.Axis && current.actionRange == AxisRange.Full ? AxisRange.Full : AxisRange.Positive;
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
				Player owner = ReInput.players.AllPlayers.FirstOrDefault(p => p.controllers.maps.GetAllMaps().Contains(current.controllerMap)) ?? ReInput.players.GetPlayer(0);
				foreach (ControllerMap map in owner.controllers.maps.GetAllMaps(current.controllerMap.controllerType))
				{
					foreach (ActionElementMap element in map.AllMaps)
					{
						if (element == current.actionElementMapToReplace || element.elementIdentifierId != info.elementIdentifierId || element.elementType != elementType)
						{
							continue;
						}
						if (elementType == ControllerElementType.Axis && element.axisRange != AxisRange.Full && range != AxisRange.Full && element.axisContribution != contribution)
						{
							continue;
						}
						conflicts.Add(new ElementAssignmentConflictInfo { controllerMap = map, action = ReInput.mapping.GetAction(element.actionId), elementMap = element });
					}
				}
			}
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
