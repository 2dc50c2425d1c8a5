/*
 * Models one shelter faction from its configuration. It owns its quests in configured order and a
 * fixed set of order slots, and tracks activation, mood, radiation and a favourite product.
 * Progress is read from quest states, so the faction is completed only when it has at least one
 * quest and every quest is Completed. The service in this document activates factions through
 * ActivateFaction and restores them through ApplySave, which relies on the quests and order slots
 * the constructor already built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Configuration;
using Newtonsoft.Json;

namespace Shelter
{
    public class ShelterFaction : IDisposable
    {
        public ShelterFactionConfigurationData Config { get; }
        public int Id => Config.Id;
        public bool IsActive { get; private set; } = false;

        // Factions stop working as soon as they are fully completed
        public bool IsCompleted => sortedQuests.Count != 0 && sortedQuests.All(x => x.State == FactionQuestState.Completed);

        /// <summary>
        /// Reports -1 once the faction is completed or its configuration disables favourite
        /// products; otherwise the ID stored by the last reroll or loaded save.
        /// </summary>
        public int FavouriteProductId
        {
            get
            {
                if (IsCompleted || !Config.FavouriteProductActive)
                {
                    return -1;
                }

                return favouriteProductId;
            }
        }

        public IReadOnlyList<FactionOrder> Orders { get; }
        public FactionQuest LastCompletedQuest => sortedQuests.FindLast(x => x.State == FactionQuestState.Completed);
        public FactionQuest ActiveQuest => sortedQuests.FirstOrDefault(x => x.State == FactionQuestState.Active);
        public FactionQuest NextQuest => sortedQuests.FirstOrDefault(x => x.State == FactionQuestState.Inactive);
        public IReadOnlyList<FactionQuest> SortedQuests => sortedQuests;

        public Sprite Icon => Config.Icon;

        public event Action<ShelterFaction, int> RadiationChanged;
        /// <summary>
        /// Writes are clamped to the configured faction radiation range, and RadiationChanged fires
        /// only when the clamped value differs from the stored one. Example: with a range of 0 to
        /// 10, setting 15 stores 10 and fires; setting 12 next clamps to 10 again and fires
        /// nothing.
        /// </summary>
        public int Radiation
        {
            get
            {
                return radiation;
            }
            set
            {
                value = Mathf.Clamp(value, Game.Configurations.Shelter.Factions.MinFactionRadiation, Game.Configurations.Shelter.Factions.MaxFactionRadiation);

                if (value == radiation)
                {
                    return;
                }

                radiation = value;
                RadiationChanged?.Invoke(this, radiation);
            }
        }

        public FactionMood CurrentMood { get; set; } // will not react to changes in radiation constraints

        public int MinPreferredRadiation => Config.MinPreferredRadiation;
        public int MaxPreferredRadiation => Config.MaxPreferredRadiation;
        /// <summary>
        /// The range is inclusive at both ends and needs the preference enabled; e.g. with 3 to 6,
        /// values 3 and 6 count and 7 does not.
        /// </summary>
        public bool IsCurrentRadiationWithinPreference => Config.PreferredRadiationActive && (Radiation >= MinPreferredRadiation) && !(Radiation > MaxPreferredRadiation);
        public bool IsActiveAtStart => Config.IsActiveAtStart;
        public int Rank { get; set; }

        int favouriteProductId;
        /// <summary>
        /// Recent favourite IDs, oldest first; RerollFavouriteProduct excludes them from its pick
        /// and trims the list to two entries between calls.
        /// </summary>
        readonly List<int> recentFavouriteProducts = new List<int>();
        readonly List<FactionQuest> sortedQuests = new List<FactionQuest>();
        int radiation;

        /// <summary>
        /// Builds one quest per configured quest entry, numbered from 1 in list order, and one
        /// empty order slot per configured count, indexed from 0. Every faction uses that same
        /// shared count, so CopyActiveOrders can pair slots by index.
        /// </summary>
        public ShelterFaction(ShelterFactionConfigurationData config)
        {
            Config = config;
            for (int i = 0; i < Config.QuestsData.Count; i++)
            {
                sortedQuests.Add(new FactionQuest(this, config.QuestsData[i], i + 1));
            }

            int availableOrdersCount = Game.Configurations.Shelter.Factions.AvailableOrdersCount;
            List<FactionOrder> availableOrders = new List<FactionOrder>(availableOrdersCount);
            for (int i = 0; i < availableOrdersCount; i++)
            {
                availableOrders.Add(new FactionOrder(this, new OrderRequirements(), i));
            }

            Orders = availableOrders;
        }

        public void Dispose()
        {
            foreach (FactionQuest quest in sortedQuests)
            {
                quest.Dispose();
            }
        }

        public string GetLocalizedName()
        {
            return Localization.Get(GetNameLocalizationdId());
        }

        public string GetNameLocalizationdId()
        {
            return "shelter_faction_" + Id;
        }

        /// <summary>
        /// The current favourite joins the recent list before filtering, so the pick differs from
        /// it and the other recent IDs. Unity's integer Random.Range excludes its upper bound, so
        /// each remaining candidate can be drawn. Example: recent holds 5 and 7 and the favourite
        /// is 9, so 5, 7 and 9 are excluded; afterwards 5 is dropped, leaving 7 and 9. With no
        /// candidate left, the old favourite stays.
        /// </summary>
        public int RerollFavouriteProduct(IReadOnlyList<int> availableProductsIDs)
        {
            if (!Config.FavouriteProductActive)
            {
                return -1;
            }

            recentFavouriteProducts.Add(FavouriteProductId);

            var allowedIDs = availableProductsIDs.Where(x => !recentFavouriteProducts.Contains(x));
            int allowedIDsCount = allowedIDs.Count();
            if (allowedIDsCount > 0)
            {
                favouriteProductId = allowedIDs.ElementAt(UnityEngine.Random.Range(0, allowedIDsCount));
            }
            else
            {
                Debug.LogWarning("Can't select a new favourite product, not enough choices. Will leave the old one.");
            }

            if (recentFavouriteProducts.Count > 2)
            {
                recentFavouriteProducts.RemoveAt(0);
            }

            return FavouriteProductId;
        }

        /// <summary>
        /// Radiation is set through the property, so the initial value is clamped and
        /// RadiationChanged fires if it moved. A negative LoreLocationId unlocks no lore location.
        /// </summary>
        public void ActivateFaction()
        {
            IsActive = true;
            CurrentMood = FactionMood.Bad;
            Radiation = Config.InitialRadiation;

            if (Config.LoreLocationId >= 0)
            {
                Game.CurrentShelterGameService.Lore.UnlockLocation(Config.LoreLocationId);
            }
        }

        public void DecreaseMood()
        {
            CurrentMood = FactionMood.Bad;
        }

        /// <summary>
        /// Raises mood by one step per call, whereas DecreaseMood drops any mood straight to Bad.
        /// </summary>
        public void IncreaseMood()
        {
            switch (CurrentMood)
            {
                case FactionMood.Bad:
                    CurrentMood = FactionMood.Neutral;
                    break;
                case FactionMood.Neutral:
                    CurrentMood = FactionMood.Good;
                    break;
                case FactionMood.Good:
                    // Can't get any better.
                    break;
            }
        }

        /// <summary>
        /// Copies by index each order of the completed faction whose state is anything but
        /// Available into the same slot here. Slots whose source is still Available keep their own
        /// order.
        /// </summary>
        public void CopyActiveOrders(ShelterFaction completedFaction)
        {
            for (int i = 0; i < completedFaction.Orders.Count; i++)
            {
                if (completedFaction.Orders[i].State != FactionOrderState.Available)
                {
                    Orders[i].CopyOrder(completedFaction.Orders[i]);
                }
            }
        }

        public Save CreateSave()
        {
            return new Save(Id, IsActive, favouriteProductId, recentFavouriteProducts, sortedQuests, Orders, radiation, CurrentMood);
        }

        /// <summary>
        /// A save for another faction ID is rejected with an error and nothing changes. Quest and
        /// order saves are applied by position. If the save has fewer entries, the rest keep their
        /// current state after a warning, and extra save entries are ignored.
        /// </summary>
        public void ApplySave(Save save)
        {
            if (save.id != Id)
            {
                Debug.LogError("Mismatched save and faction IDs! Aborting load for this faction. " + GetLocalizedName());
                return;
            }

            IsActive = save.isActive;

            favouriteProductId = save.favouriteProductId;

            recentFavouriteProducts.Clear();
            recentFavouriteProducts.AddRange(save.recentFavouriteProducts);

            // Written to the field, so the saved value is taken without clamping and without
            // raising RadiationChanged.
            radiation = save.radiation;
            CurrentMood = save.mood;

            for (int i = 0; i < sortedQuests.Count; i++)
            {
                if (save.questSaves.Count <= i)
                {
                    Debug.LogWarning("Save contained fewer quests than are currently present. Faction " + GetLocalizedName());
                    break;
                }

                sortedQuests[i].ApplySave(save.questSaves[i]);
            }

            for (int i = 0; i < Orders.Count; i++)
            {
                if (save.orderSaves.Count <= i)
                {
                    Debug.LogWarning("Save contained fewer special orders than are currently present. Faction " + GetLocalizedName());
                    break;
                }

                Orders[i].ApplySave(save.orderSaves[i]);
            }
        }

        [Serializable]
        public class Save
        {
            public int id;
            public bool isActive;
            public int favouriteProductId;
            public List<FactionQuest.Save> questSaves;
            public List<FactionOrder.Save> orderSaves;
            public int radiation;
            public FactionMood mood;
            public List<int> recentFavouriteProducts;

            [JsonConstructor]
            Save()
            {
            }

            /// <summary>
            /// Copies the recent favourite list and collects each quest's and order's own save in
            /// list order, matching the positions ApplySave reads back.
            /// </summary>
            public Save(int id, bool isActive, int favouriteProductId, IReadOnlyList<int> recentFavouriteProducts, IReadOnlyList<FactionQuest> quests, IReadOnlyList<FactionOrder> orders, int radiation, FactionMood mood)
            {
                this.id = id;
                this.isActive = isActive;
                this.favouriteProductId = favouriteProductId;
                this.recentFavouriteProducts = new List<int>(recentFavouriteProducts);
                this.radiation = radiation;
                this.mood = mood;

                questSaves = new List<FactionQuest.Save>(quests.Count);
                foreach (FactionQuest quest in quests)
                {
                    questSaves.Add(quest.CreateSave());
                }

                orderSaves = new List<FactionOrder.Save>(orders.Count);
                foreach (FactionOrder order in orders)
                {
                    orderSaves.Add(order.CreateSave());
                }
            }
        }
    }
}
