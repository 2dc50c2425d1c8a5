/*
 * Tracks a shelter game's lore progress: per-location unlock state and entries, a list of unlocked
 * story items, and an endgame flag. Initialize builds one LocationLore per configured location and
 * registers with the save manager; Deinitialize clears the locations, unregisters and resets the
 * endgame flag. Location lookups and unlocks go through TryGetLocationById, which logs unknown ids
 * by default. Saving takes a snapshot into LoreServiceSave, whose AfterLoad hands the data back to
 * the current game's lore service through ApplySave.
 */
namespace Shelter.Lore
{
    using System;
    using System.Collections.Generic;
    using GUI;
    using UnityEngine;
    using LanleTix;

    public class LoreService : Initialization.IInitializable, ISaveable
    {
        /// <summary>
        /// Raised only when a story item is added for the first time, never for a repeat unlock.
        /// </summary>
        public event Action<Configuration.StoryItem> StoryItemUnlocked;

        public bool Initialized { get; private set; }

        private List<LocationLore> locations = new List<LocationLore>();

        private List<Configuration.StoryItem> unlockedStoryItems = new List<Configuration.StoryItem>();

        public IReadOnlyList<Configuration.StoryItem> UnlockedStoryItems => this.unlockedStoryItems;

        public bool EndgameUnlocked { get; private set; }

        public void Initialize(Action onInit)
        {
            foreach (var locationLoreConfigurationData in Game.Configurations.Shelter.Lore.Locations)
            {
                // Passing false suppresses the not-found log, because a miss is the expected case
                // here. Only the first configuration with a given id is kept; later ones are
                // logged and skipped.
                if (this.TryGetLocationById(locationLoreConfigurationData.Id, out _, false))
                {
                    Debug.LogError($"Multiple lore locations with same id: {locationLoreConfigurationData.NameLocId} {locationLoreConfigurationData.Id}");
                    continue;
                }

                var locationLore = new LocationLore(locationLoreConfigurationData);
                this.locations.Add(locationLore);
            }

            Game.SaveLoadManager.RegisterToSave(this);

            this.Initialized = true;
            onInit?.Invoke();
        }

        public void Deinitialize()
        {
            this.locations.Clear();
            Game.SaveLoadManager.UnregisterFromSave(this);
            this.Initialized = false;
            this.BlockEndgame();
        }

        public void PlayCinematicIntro(Action onEnd = null)
        {
            TemporalSingleton<GUIShelter>.Me.Movies.Play(Game.Configurations.Shelter.Lore.IntroMovie, onEnd, true);
        }

        public void PlayCinematicOutro(Action onEnd = null)
        {
            TemporalSingleton<GUIShelter>.Me.Movies.Play(Game.Configurations.Shelter.Lore.OutroMovie, onEnd);
        }

        public void PlayCinematicCutscene(Action onEnd = null)
        {
            TemporalSingleton<GUIShelter>.Me.Movies.Play(Game.Configurations.Shelter.Lore.CutsceneMovie, onEnd, kitchenFadeActive: true);
        }

        /// <summary>
        /// Returns false both for an unknown id, which also logs an error, and for a known location
        /// that is still locked.
        /// </summary>
        public bool IsLocationUnlocked(int id)
        {
            return this.TryGetLocationById(id, out var location) && location.IsUnlocked;
        }

        public string GetLocationSummaryLocId(int id)
        {
            if (this.TryGetLocationById(id, out var locationLore))
            {
                return locationLore.SummaryLocId;
            }

            // An unknown id yields an empty string after an error is logged.
            return string.Empty;
        }

        public IReadOnlyList<string> GetUnlockedLocationLoreEntries(int id)
        {
            if (this.TryGetLocationById(id, out var locationLore))
            {
                return locationLore.UnlockedEntries;
            }

            // An unknown id gets a fresh empty list, so callers can iterate without a null check.
            return new List<string>();
        }

        /// <summary>
        /// Searches the locations one by one and returns the first with a matching id. Since
        /// Initialize skips duplicates, that match is the only one.
        /// </summary>
        public bool TryGetLocationById(int id, out LocationLore output, bool logNotFound = true)
        {
            foreach (var locationLore in this.locations)
            {
                if (locationLore.Id == id)
                {
                    output = locationLore;
                    return true;
                }
            }

            if (logNotFound)
            {
                this.LogLocationNotFound(id);
            }

            output = null;
            return false;
        }

        public void UnlockLocation(int id)
        {
            if (this.TryGetLocationById(id, out var location))
            {
                location.IsUnlocked = true;
            }
        }

        public void UnlockNextEntry(int id)
        {
            if (this.TryGetLocationById(id, out var location))
            {
                location.UnlockNextEntry();
            }
        }

        public void UnlockStoryItem(Configuration.StoryItem storyItem)
        {
            // The Contains check makes unlocking idempotent: a second call with the same item
            // neither adds it again nor raises the event.
            if (!this.unlockedStoryItems.Contains(storyItem))
            {
                this.unlockedStoryItems.Add(storyItem);

                this.StoryItemUnlocked?.Invoke(storyItem);
            }
        }

        public bool IsStoryItemUnlocked(Configuration.StoryItem storyItem)
        {
            return this.unlockedStoryItems.Contains(storyItem);
        }

        public void UnlockEndgame()
        {
            this.EndgameUnlocked = true;
        }

        public void BlockEndgame()
        {
            this.EndgameUnlocked = false;
        }

        private void LogLocationNotFound(int id)
        {
            Debug.LogError($"Location with id {id} was not found!");
        }

        public bool SaveInDefaultSave => false;

        public int SavePriority => 0;

        public ISavePack SaveYourself()
        {
            return new LoreServiceSave(this.locations, this.unlockedStoryItems, this.EndgameUnlocked);
        }

        /// <summary>
        /// Merges the saved data onto the locations that Initialize built. Saved ids with no
        /// configured location are ignored, and configured locations missing from the save keep
        /// their current state.
        /// </summary>
        private void ApplySave(List<LoreServiceSave.LocationSaveData> saveDataList, IReadOnlyList<Configuration.StoryItem> unlockedStoryItems, bool endgameUnlocked)
        {
            foreach (var locationSaveData in saveDataList)
            {
                foreach (var locationLore in this.locations)
                {
                    if (locationSaveData.id == locationLore.Id)
                    {
                        locationLore.IsUnlocked = locationSaveData.isUnlocked;

                        // Entries are replayed through UnlockNextEntry, so their texts come from
                        // the current configuration. If the save records 5 entries but only 3 are
                        // configured, the fourth call returns false and the loop stops at 3. A
                        // saved count lower than the current count removes nothing.
                        while (locationSaveData.unlockedEntries > locationLore.UnlockedEntries.Count)
                        {
                            var success = locationLore.UnlockNextEntry();
                            if (!success)
                            {
                                break;
                            }
                        }

                        break;
                    }
                }
            }

            // The story item list is replaced with a new list holding the saved items, so later
            // unlocks do not touch the save pack's list.
            this.unlockedStoryItems = new List<Configuration.StoryItem>();
            this.unlockedStoryItems.AddRange(unlockedStoryItems);

            this.EndgameUnlocked = endgameUnlocked;
        }

        public class LoreServiceSave : ISavePack
        {
            [Serializable]
            public struct LocationSaveData
            {
                public int id;
                public int unlockedEntries;
                public bool isUnlocked;
            }

            public List<LocationSaveData> locationsData = new List<LocationSaveData>();

            public List<Configuration.StoryItem> unlockedStoryItems = new List<Configuration.StoryItem>();

            public bool endgameUnlocked;

            public LoreServiceSave()
            {
            }

            /// <summary>
            /// Each location is reduced to its id, its unlocked flag and its number of unlocked
            /// entries. The entry texts are not stored; ApplySave rebuilds them from configuration.
            /// </summary>
            public LoreServiceSave(IReadOnlyList<LocationLore> locationLores, IReadOnlyList<Configuration.StoryItem> unlockedStoryItems, bool endgameUnlocked)
            {
                this.locationsData = new List<LocationSaveData>(locationLores.Count);

                foreach (var locationLore in locationLores)
                {
                    this.locationsData.Add(new LocationSaveData
                    {
                        id = locationLore.Id,
                        unlockedEntries = locationLore.UnlockedEntries.Count,
                        isUnlocked = locationLore.IsUnlocked
                    });
                }

                this.unlockedStoryItems = new List<Configuration.StoryItem>(unlockedStoryItems);

                this.endgameUnlocked = endgameUnlocked;
            }

            /// <summary>
            /// Reports no binary payload: data is null, id is int.MinValue and the result is false.
            /// </summary>
            public bool BinaryData(out int id, out byte[] data)
            {
                data = null;
                id = int.MinValue;

                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }

            public void BeforeSave()
            {
            }

            public void AfterLoad()
            {
                // Loading writes through the current game's lore service. That service must exist,
                // and its locations must already be built, for saved location data to find
                // matches.
                Game.CurrentShelterGameService.Lore.ApplySave(this.locationsData, this.unlockedStoryItems, this.endgameUnlocked);
            }
        }
    }
}
