/*
 * Holds a named set of special-star spawn slots, with caps on how many of them the star draw may
 * select. StarsController checks whether a group is still eligible, then picks a random unmarked
 * slot and marks it by ID, which raises the count the caps use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;
[Serializable]
public class SpecialStarGroup
{
	[SerializeField]
	private string GroupName;
	[SerializeField]
	private int MaxCount;
	[Range(0f, 1f)]
	[SerializeField]
	private float MaxPercentTargetValue;
	[SerializeField]
	private List<SpecialStar> SpawnPositions;
	public int SpawnPositionCount => SpawnPositions.Count;
	public int SpawnSelectedStarsCount { get; private set; }
	/// <summary>
	/// A group is invalid when it has no slots, when a positive MaxCount is reached, or when the
	/// selected share of maxStars reaches a positive MaxPercentTargetValue. For example, 5 selected
	/// of 20 with a target of 0.25 gives 0.25 and closes the group.
	/// </summary>
	public bool IsInvalidSpecialStarGroup(int maxStars)
	{
		if (SpawnPositions.Count != 0 && (MaxCount <= 0 || SpawnSelectedStarsCount < MaxCount))
		{
			if (MaxPercentTargetValue > 0f)
			{
				return SpawnSelectedStarsCount / (float)maxStars >= MaxPercentTargetValue;
			}
			return false;
		}
		return true;
	}
	public bool HasAnySpawnReadyStar()
	{
		foreach (SpecialStar spawnPosition in SpawnPositions)
		{
			if (!spawnPosition.IsMarkedToSpawn)
			{
				return true;
			}
		}
		return false;
	}
	public SpecialStar GetRandomSpawnReadyStar()
	{
		// Shuffles a copy, so the serialized slot order stays untouched, and returns null once
		// every slot is marked.
		List<SpecialStar> list = new List<SpecialStar>(SpawnPositions);
		list.Shuffle();
		foreach (SpecialStar item in list)
		{
			if (!item.IsMarkedToSpawn)
			{
				return item;
			}
		}
		return null;
	}
	public SpecialStar FindStarByID(int id)
	{
		return SpawnPositions.Find((SpecialStar specialStar) => specialStar.ID == id);
	}
	public void MarkStarForSpawn(int id)
	{
		SpecialStar specialStar = FindStarByID(id);
		if (specialStar != null)
		{
			specialStar.IsMarkedToSpawn = true;
			SpawnSelectedStarsCount++;
		}
	}
}
