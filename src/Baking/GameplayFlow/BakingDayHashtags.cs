/*
 * Picks a fresh set of hashtags each day from the baking hashtag configuration and keeps
 * per-category occurrence records that feed each tag's pick probability. Initialize subscribes to
 * the day-start event. In play mode it waits until the baking configuration exists, then builds
 * one occurrence record per configured category and registers for saving. On each day start, every
 * category adds its initial number of tags, some of which may be swapped for a single tag from
 * another allowed category. The picks are recorded, the records get a chance to reset, and
 * HashtagsSelected fires. Loading replaces today's list and the records, then adds records for
 * categories the save lacks.
 */
using System;
using System.Collections.Generic;
using LanleTix;

namespace Baking.GameplayFlow
{
    public class BakingDayHashtags : Initialization.IInitializable, ISaveable
    {
        /// <summary>
        /// Raised at the end of SelectHashtagsForNextDay, after TodayHashtags has been refilled.
        /// </summary>
        public event Action HashtagsSelected;

        /// <summary>
        /// Holds one occurrence record per category, found by category name. Selection dereferences
        /// the lookup result without a null check, so every configured category needs a record
        /// here.
        /// </summary>
        readonly List<HashtagCategoryOccurencyData> hashtagOccurencyDataCollection = new();
        /// <summary>
        /// Not readonly, because loading swaps in the list from the save pack instead of copying
        /// into it.
        /// </summary>
        List<string> todayHashtags = new();

        public bool Initialized { get; private set; }
        public IReadOnlyList<string> TodayHashtags => todayHashtags;

        public bool SaveInDefaultSave => false;
        public int SavePriority => 0;

        #region INITIALIZATION

        /// <summary>
        /// In play mode the baking configuration may not exist yet, so the rest of setup is
        /// deferred through a coroutine until Game.Configurations.Baking is non-null. Outside play
        /// mode it runs at once. The initialized callback fires only after that setup has finished.
        /// </summary>
        public void Initialize(Action initialized)
        {
            Game.CurrentGameService.DayFlow.DayStarted += HandleOnNextDay;

            if (UnityEngine.Application.isPlaying)
            {
                Game.Coroutines.StartWaitForPredicate(
                () => Game.Configurations.Baking != null,
                () => InternalInitialize(initialized));
            }
            else
            {
                InternalInitialize(initialized);
            }
        }

        private void InternalInitialize(Action initialized)
        {
            foreach (var categoryName in Game.Configurations.Baking
                          .HashtagsConfiguration.GetHashtagsCategories())
            {
                HashtagCategoryData categoryData =
                    Game.Configurations.Baking.HashtagsConfiguration.
                        GetCategoryData(categoryName);
                hashtagOccurencyDataCollection.Add(new HashtagCategoryOccurencyData(
                        categoryName, categoryData.AvailableHashtags.Keys));
            }

            // Registration happens after the occurrence records are built, so any later save
            // includes every configured category.
            Game.SaveLoadManager.RegisterToSave(this);

            Initialized = true;

            initialized?.Invoke();
        }

        public void Deinitialize()
        {
            // Mirrors Initialize by unsubscribing and unregistering. Today's tags and the
            // occurrence records are left untouched.
            Game.CurrentGameService.DayFlow.DayStarted -= HandleOnNextDay;

            Game.SaveLoadManager.UnregisterFromSave(this);

            Initialized = false;
        }

        #endregion

        #region SAVE

        /// <summary>
        /// SaveYourself creates this pack empty. At save time it reads the live state through the
        /// BakingService, and after load it pushes itself back, so it holds no reference to the
        /// instance that created it.
        /// </summary>
        [Serializable]
        class BakingDayHashtagsSave : ISavePack
        {
            public List<string> tags = new();
            public List<HashtagCategoryOccurencyData.HashtagCategoryOccurencyDataSave>
                hashtagCategoryOccurencies = new();

            public void AfterLoad()
            {
                // The null-conditionals turn loading into a no-op when the BakingService or its
                // DayHashtags is missing.
                Game.Services
                    .GetService<BakingService>()?
                    .DayHashtags?.SetDataFromSave(this);
            }

            public void BeforeSave()
            {
                // Clearing first keeps a reused pack from appending duplicates on repeated saves.
                tags.Clear();
                hashtagCategoryOccurencies.Clear();

                foreach (string tag in Game.Services.GetService<BakingService>().DayHashtags.TodayHashtags)
                {
                    tags.Add(tag);
                }

                foreach (var data in Game.Services
                             .GetService<BakingService>().DayHashtags.hashtagOccurencyDataCollection)
                {
                    hashtagCategoryOccurencies.Add(data.Save());
                }
            }

            /// <summary>
            /// Returns false with no payload, because this pack has no binary section.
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
        }

        public ISavePack SaveYourself()
        {
            return new BakingDayHashtagsSave();
        }

        #endregion

        #region HASHTAGS_FEATURE

        /// <summary> Updates the data related to hashtags. </summary>
        private void HandleOnNextDay()
        {
            SelectHashtagsForNextDay();
        }

        /// <summary>
        /// Adopts the saved tag list directly and rebuilds the occurrence records from the saved
        /// ones. It then adds fresh records for any configured category the save does not contain,
        /// so those categories can still be picked and looked up.
        /// </summary>
        private void SetDataFromSave(BakingDayHashtagsSave bakingDayHashtagsSave)
        {
            todayHashtags = bakingDayHashtagsSave.tags;

            hashtagOccurencyDataCollection.Clear();
            foreach (var occurencySave in bakingDayHashtagsSave.hashtagCategoryOccurencies)
            {
                hashtagOccurencyDataCollection.Add(new HashtagCategoryOccurencyData(occurencySave));
            }
            foreach (var categoryName in Game.Configurations.Baking
                          .HashtagsConfiguration.GetHashtagsCategories())
            {
                if (FindHashtagCategoryOccurencyData(categoryName) == null)
                {
                    hashtagOccurencyDataCollection.Add(new HashtagCategoryOccurencyData(categoryName,
                        Game.Configurations.Baking.HashtagsConfiguration.
                            GetCategoryData(categoryName).AvailableHashtags.Keys));
                }
            }
        }

        private void SelectHashtagsForNextDay()
        {
            // Clearing here also empties the list instance that was adopted from the last load.
            todayHashtags.Clear();

            // Maps category names to the tags chosen for them. Keys already present count as used
            // when later categories look for a switch target.
            Dictionary<string, List<string>> selectedHashtags =
                new Dictionary<string, List<string>>();

            foreach (var categoryName in Game.Configurations.Baking
                          .HashtagsConfiguration.GetHashtagsCategories())
            {
                InsertCategoryHashtags(
                    selectedHashtags,
                    Game.Configurations.Baking.HashtagsConfiguration.
                        GetCategoryData(categoryName));
            }

            // Each chosen tag is recorded as used in its category's record and appended to today's
            // list, in the dictionary's enumeration order.
            foreach (var categoryHashtag in selectedHashtags)
            {
                foreach (var hashtag in categoryHashtag.Value)
                {
                    FindHashtagCategoryOccurencyData(categoryHashtag.Key)
                        .AddTagUsage(hashtag);
                    todayHashtags.Add(hashtag);
                }
            }

            foreach (var hashtagOccurencyData in hashtagOccurencyDataCollection)
            {
                // Runs after the day's usages are added; each record's TryResetOccurrences decides
                // for itself whether to reset.
                hashtagOccurencyData.TryResetOccurrences();
            }

            HashtagsSelected?.Invoke();
        }

        /// <summary>
        /// Fills one category's picks: first InitialInstancesOfHashtagsPerDay tags, then up to
        /// MaximumNumberInstancesCanSwitch times a random pick is replaced by one tag from another
        /// allowed category. For example, with an initial count of 3 and a maximum of 1, Range(0,
        /// 2) yields 0 or 1 switches. With one switch and a free target, this category keeps 2 tags
        /// and the target category gets 1.
        /// </summary>
        private void InsertCategoryHashtags(
            Dictionary<string, List<string>> selectedHashtags,
            HashtagCategoryData categoryData)
        {
            List<string> selectedCategoryHashtags = new List<string>();
            // Passing the growing list excludes tags already picked for this category, so picks
            // stay distinct while enough tags exist. Once every tag is excluded, an empty string
            // comes back and is still added.
            for (int i = 0; i < categoryData.InitialInstancesOfHashtagsPerDay; i++)
            {
                selectedCategoryHashtags.Add(
                    GetRandomHashtagFromCategory(
                        categoryData,
                        selectedCategoryHashtags
                        ));
            }

            //Switching one of tags instances to other category is treated as removing instance of current category and adding one instance of random new category.
            int numberOfHashtagsToSwitch
                = UnityEngine.Random.Range(0, categoryData.MaximumNumberInstancesCanSwitch + 1);
            // The integer Range upper bound is exclusive, which is why the +1 above makes
            // MaximumNumberInstancesCanSwitch itself reachable.
            for (int i = 0; i < numberOfHashtagsToSwitch; i++)
            {
                // The used set is rebuilt on every iteration so that a category switched to
                // earlier is not chosen again. The current category is added because it may not be
                // a key yet.
                List<string> usedCategories =
                    new List<string>(selectedHashtags.Keys);
                usedCategories.Add(categoryData.CategoryName);
                string categoryCanSwitchTo =
                    GetRandomCategoryCanSwitchTo(categoryData, usedCategories);
                if (!string.IsNullOrEmpty(categoryCanSwitchTo))
                {
                    HashtagCategoryData categoryCanSwitchData =
                        Game.Configurations.Baking.HashtagsConfiguration.
                            GetCategoryData(categoryCanSwitchTo);
                    selectedCategoryHashtags.Remove(selectedCategoryHashtags.RandomElement());
                    // Dictionary.Add throws on an existing key. The used set already excludes
                    // every current key, so the chosen target is always new here.
                    selectedHashtags.Add(categoryCanSwitchTo, new List<string>()
                    {GetRandomHashtagFromCategory(categoryCanSwitchData)});
                }
            }

            // If this category was already added as another category's switch target, it keeps
            // that single tag and the picks made above are discarded.
            if (!selectedHashtags.ContainsKey(categoryData.CategoryName))
            {
                selectedHashtags.Add(categoryData.CategoryName, selectedCategoryHashtags);
            }
        }

        /// <summary>
        /// Tries the allowed switch targets in random order and returns the first one that is not
        /// used today and whose record still has an unused tag. An empty string means none
        /// qualifies, and the caller then skips that switch.
        /// </summary>
        private string GetRandomCategoryCanSwitchTo(HashtagCategoryData categoryData,
            List<string> usedCategories)
        {
            List<string> availableCategories = new(categoryData.CategoriesCanSwitchTo);
            availableCategories.Shuffle();

            foreach (string category in availableCategories)
            {
                Game.Configurations.Baking.HashtagsConfiguration.
                    GetCategoryData(category);
                HashtagCategoryOccurencyData occurencyCategoryData =
                    FindHashtagCategoryOccurencyData(category);

                if (!usedCategories.Contains(category)
                &&  occurencyCategoryData.IsAnyTagNotUsed())
                {
                    return category;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Walks the category's tags in shuffled order and returns the first non-excluded tag whose
        /// random roll passes its probability from the occurrence record. For example, a
        /// probability of 0.25 passes when the roll is at most 0.25. If no tag passes, the second
        /// loop returns the first non-excluded tag in the same order, ignoring probability. An
        /// empty string comes back only when every tag is excluded.
        /// </summary>
        private string GetRandomHashtagFromCategory(HashtagCategoryData categoryData,
            List<string> selectedHashtags = null)
        {
            HashtagCategoryOccurencyData occurencyCategoryData =
                FindHashtagCategoryOccurencyData(categoryData.CategoryName);

            // Try to get unused tags
            List<string> shuffledTags = new(
                categoryData.AvailableHashtags.Keys
            );
            shuffledTags.Shuffle();

            foreach (string tag in shuffledTags)
            {
                bool isTagProbable =
                    UnityEngine.Random.Range(0f, 1f) <=
                    occurencyCategoryData.GetHashtagProbability(tag);

                if (selectedHashtags?.Contains(tag) == true)
                {
                    continue;
                }

                if (isTagProbable)
                {
                    return tag;
                }
            }

            // If there are no more unused ones, get used ones
            foreach (string tag in shuffledTags)
            {
                if (selectedHashtags?.Contains(tag) == true)
                {
                    continue;
                }

                return tag;
            }

            return string.Empty;
        }

        private HashtagCategoryOccurencyData
            FindHashtagCategoryOccurencyData(string categoryName)
        {
            // Linear search by name that returns null when no record has that name.
            return hashtagOccurencyDataCollection.Find(element =>
                element.CategoryName == categoryName
                );
        }

        #endregion
    }
}
