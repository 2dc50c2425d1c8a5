/*
 * Stores event definitions as a Unity asset: CsimEventsAsset keeps an ordered list of CsimEvent
 * entries, and each event holds CsimEventAction records whose named float and string parameters
 * sit in parallel arrays that the action classes read by name. AddElement without an argument and
 * RemoveEventAtIndex keep EventID equal to list position. Each event also keeps a runtime delay:
 * TriggerDelay arms it, DecreaseDelay lowers it by one per call, and CanHappen returns false until
 * it reaches zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CsimEventsAsset", menuName = "CS/CsimEventsAsset", order = 99)]
public class CsimEventsAsset : ScriptableObject
{
	public List<CsimEvent> events;

	public void AddElement(int ID)
	{
		events.Add(new CsimEvent(ID));
	}

	/// <summary>
	/// With no argument the new ID is the current count, which is the index the new event takes.
	/// </summary>
	public void AddElement(CsimEvent newEvent = null)
	{
		if (newEvent == null)
		{
			events.Add(new CsimEvent(events.Count));
		}
		else
		{
			events.Add(newEvent);
		}
	}

	/// <summary>
	/// Removes and renumbers: with five events, removing index 2 moves old index 3 to 2 and sets
	/// its EventID to 2, and a followinEventID of 4 becomes 3.
	/// </summary>
	public void RemoveEventAtIndex(int index)
	{
		events.RemoveAt(index);
		if (index < events.Count)
		{
			for (int i = 0; i < events.Count; i++)
			{
				if (i >= index)
				{
					events[i].EventID = i;
				}
				// A follower equal to the removed index keeps its number, which now names the
				// event that moved into that slot; the default -1 is never above an index, so it
				// stays -1.
				if (events[i].followinEventID > index)
				{
					events[i].followinEventID--;
				}
			}
		}
	}

	public void RemoveAll()
	{
		events.Clear();
	}

	/// <summary>
	/// Unlike RemoveEventAtIndex, later EventIDs and followinEventID references are left unchanged.
	/// </summary>
	public void RemoveElement(int index)
	{
		events.RemoveAt(index);
	}

	public void Duplicate(int index)
	{
		// When the copy is not null, AddElement appends it without assigning a new EventID.
		CsimEvent item = LanleTix.Extensions.CopyObject(events[index]);
		AddElement(item);
	}
}

[Serializable]
public class CsimEvent
{
	[Serializable]
	public struct XY
	{
		public float x;
		public float y;

		public void Set(float nX, float nY)
		{
			x = nX;
			y = nY;
		}
	}

	public int EventID;
	public string Name;
	public float Priority;
	public int ExperienceGain;
	public bool IsObligatory;
	public bool requiresRecipe;
	public bool isRandom;
	public float decreasedProbability;
	public bool AlwaysAvailable;
	public float EventDelayTime;
	public int followinEventID;
	public int RequiredFameLevel;
	public int TriggeredOnDay;

	public List<CsimEventAction> actions;
	public List<XY> randomEventMaxEncounters;

	private float currentDelay;
	private float prevDaysEncounters;

	public CsimEvent()
	{
		Initialize();
	}

	public CsimEvent(int ID)
	{
		Initialize();
		EventID = ID;
	}

	private void Initialize()
	{
		Name = "NewEvent";
		Priority = 0f;
		EventID = 0;
		IsObligatory = false;
		AlwaysAvailable = false;
		EventDelayTime = 0f;
		followinEventID = -1;
		RequiredFameLevel = 0;
		actions = new List<CsimEventAction>();
		// The capacity of 6 only reserves space and the count starts at 0, so
		// SetMaxEncountersPerFameLevel ignores every level until entries are added.
		randomEventMaxEncounters = new List<XY>(6);
		currentDelay = 0f;
		prevDaysEncounters = 0f;
		ExperienceGain = 0;
	}

	public void TriggerDelay()
	{
		if (EventDelayTime != 0f)
		{
			currentDelay = EventDelayTime;
		}
	}

	public void DecreaseDelay()
	{
		currentDelay -= 1f;
	}

	/// <summary>
	/// With EventDelayTime 3, TriggerDelay sets the delay to 3 and three DecreaseDelay calls bring
	/// it to 0, after which this returns true; an EventDelayTime of 0 never blocks.
	/// </summary>
	public bool CanHappen()
	{
		if (EventDelayTime != 0f && currentDelay > 0f)
		{
			return false;
		}
		return true;
	}

	public void AddAction()
	{
		actions.Add(new CsimEventAction());
	}

	public void AddAction(string name)
	{
		actions.Add(new CsimEventAction(name));
	}

	public void MoveStrategyUp(int strategyToMoveIndex)
	{
		if (strategyToMoveIndex > 0)
		{
			CsimEventAction item = actions[strategyToMoveIndex - 1];
			actions[strategyToMoveIndex - 1] = actions[strategyToMoveIndex];
			actions[strategyToMoveIndex] = item;
		}
	}

	public void MoveStrategyDown(int strategyToMoveIndex)
	{
		if (strategyToMoveIndex < actions.Count - 1)
		{
			CsimEventAction item = actions[strategyToMoveIndex + 1];
			actions[strategyToMoveIndex + 1] = actions[strategyToMoveIndex];
			actions[strategyToMoveIndex] = item;
		}
	}

	public void RemoveActionAtPos(int index)
	{
		actions.RemoveAt(index);
	}

	public void SetMaxEncountersPerFameLevel(int fameLevel, float min, float max)
	{
		if (fameLevel < randomEventMaxEncounters.Count)
		{
			// XY is a struct, so the list indexer returns a copy; writing it back is what stores
			// the change.
			XY entry = randomEventMaxEncounters[fameLevel];
			entry.Set(min, max);
			randomEventMaxEncounters[fameLevel] = entry;
		}
	}

	public void SetPrevDaysEncounters(float newEn)
	{
		prevDaysEncounters = newEn;
	}

	public float getPrevDaysEncounters()
	{
		return prevDaysEncounters;
	}
}

[Serializable]
public class CsimEventAction
{
	public string ActionName;

	public float[] FloatPropertiesValues;
	public string[] StringPropertiesValues;

	public string[] FloatPropertiesNames;
	public string[] StringPropertiesNames;

	public CsimEventAction()
	{
		Initialize();
	}

	public CsimEventAction(string name)
	{
		Initialize();
		ActionName = name;
	}



	public void Initialize()
	{
		FloatPropertiesValues = new float[0];
		FloatPropertiesNames = new string[0];
		StringPropertiesNames = new string[0];
		ActionName = "";
	}

	/// <summary>
	/// Linear search of the names, returning the value at the same index of the first match; an
	/// unknown name gives an empty string here and 0 in the float version.
	/// </summary>
	public string GetStringPropertyValue(string propertyName)
	{
		for (int i = 0; i < StringPropertiesNames.Length; i++)
		{
			if (StringPropertiesNames[i].Equals(propertyName))
			{
				return StringPropertiesValues[i];
			}
		}
		return "";
	}

	public float GetFloatPropertyValue(string propertyName)
	{
		for (int i = 0; i < FloatPropertiesNames.Length; i++)
		{
			if (FloatPropertiesNames[i].Equals(propertyName))
			{
				return FloatPropertiesValues[i];
			}
		}
		return 0f;
	}
}
