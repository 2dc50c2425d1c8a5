using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract base for a kitchen decoration slot of a given type. Subclasses save levels, install by
/// id, restore from a save in a coroutine, and list the ids they offer.
/// </summary>
public abstract class KitchenDecoration : MonoBehaviour
{
	[Serializable]
	public class DecorationLevelSave
	{
		public int level;

		/// <summary>
		/// Stays -1 unless a subclass sets it.
		/// </summary>
		public int color = -1;
	}

	public enum DecorationType
	{
		WALL_0,
		WALL_1,
		WALL_2,
		FLOOR,
		CEILING,
		BEAMS,
		Special
	}

	public DecorationType type;

	public virtual int CurrentID { get; set; }

	public abstract DecorationLevelSave Save(int level);

	public abstract DecorationLevelSave Save();

	public abstract void Install(int id, Action onInstallComplete = null);

	public abstract IEnumerator SetCoroutine(DecorationLevelSave save);

	public abstract List<int> GetIDs();
}
