/*
 * Tracks booster stock per type for a group of spawn spots and broadcasts every change through
 * OnCountChange so the spots can update their models. It links the spots in Awake and registers
 * with the farm in Start. It also maps between booster types and prefab IDs by scanning its spots.
 */
using System.Collections.Generic;
using System;
using System.Linq;

using UnityEngine;

namespace Shelter
{
	public class BoosterSpawner : MonoBehaviour
	{
		[SerializeField] private List<BoosterSpawnSpot> spawnSpots = new List<BoosterSpawnSpot>();
		public Dictionary<Booster.Types, int> BoostersCount => boostersCount;
        public Action<Booster.Types, int> OnCountChange;

		private Dictionary<Booster.Types, int> boostersCount = new Dictionary<Booster.Types, int>();
        void Awake()
        {
            // This runs in Awake, so the spots are subscribed before Start registers the spawner
            // with the farm.
            spawnSpots.ForEach(x => x.Set(this));
        }
        private void Start()
        {
            Game.CurrentShelterGameService.Farm.RegisterBoosterSpawner(this);
        }
        public void Add(Booster.Types boosterType, int count)
        {
            // A missing type leaves current at 0. A change of -5 on a count of 2 gives 0, not -3.
            boostersCount.TryGetValue(boosterType, out var current);
            current = Mathf.Max(0, current + count);
            boostersCount[boosterType] = current;
            // The event fires even when the value did not change, for example 0 plus -1 stays 0.
            OnCountChange?.Invoke(boosterType, boostersCount[boosterType]);
        }

		/// <summary>
		/// This editor menu action replaces the serialized list with every BoosterSpawnSpot found
		/// under this object.
		/// </summary>
		[ContextMenu("Fetch SpawnSpots from children")]
		private void FetchSpawnSpotsFromChildren()
		{
            var list = GetComponentsInChildren<BoosterSpawnSpot>().ToList();
			spawnSpots = new List<BoosterSpawnSpot>();
            spawnSpots.AddRange(list);
        }

		public bool TryGetBoosterId(Booster.Types boosterType, out int id)
		{
			// The first spot with a matching type wins. If none matches, the result is false and
			// id is -1.
			foreach (var spot in spawnSpots)
			{
				if (spot.SpotType == boosterType)
				{
					id = spot.BoosterPrefabID;
					return true;
				}
			}
			id = -1;
			return false;
		}
		/// <summary>
		/// Returns None when no spot uses the given prefab.
		/// </summary>
		public Booster.Types GetBoosterTypeByPrefabId(int prefabId)
		{
            foreach (var spot in spawnSpots)
            {
                if (spot.BoosterPrefabID == prefabId)
                {
                    return spot.SpotType;
                }
            }
            return Booster.Types.None;
        }
	}
}
