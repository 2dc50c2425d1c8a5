/*
 * Describes a faction's special order: its randomly rolled requirements, how many days it has been
 * active, and its state. It also raises events when the day count or the state actually changes.
 * An order can take over another order's requirements, progress and state via CopyOrder. After
 * that, its cash reward and penalty come from the source order's faction config until
 * ResetAndReroll clears the link. CreateSave and ApplySave round-trip the state, the days and the
 * nested requirement save.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Shelter
{
    public class FactionOrder
    {
        /// <summary>
        /// Faction whose config priced the order this one copied. It is null for an order rolled by
        /// its own faction, and then ActiveConfig falls back to Faction.Config.
        /// </summary>
        private ShelterFaction copiedFrom;

        public ShelterFaction Faction { get; }
        public OrderRequirements OrderRequirements { get; }
        public int ID { get; }

        public int DaysActive
        {
            get => daysActive;
            set
            {
                if (daysActive == value)
                    return;
                daysActive = value;
                // Only fires when the value differs. Re-assigning the same day count raises no
                // event.
                DaysActiveChanged?.Invoke(this, daysActive);
            }
        }

        /// <summary>
        /// Can go negative once DaysActive passes the rolled duration. For example, a duration of 2
        /// with 3 active days gives -1.
        /// </summary>
        public int DaysLeft => OrderRequirements.DaysDuration - DaysActive;

        public FactionOrderState State
        {
            get => state;
            set
            {
                if (state == value)
                    return;
                state = value;
                StateChanged?.Invoke(this, state);
            }
        }
        
        public float CashReward => ActiveConfig.SpecialOrderReward;

        /// <summary>
        /// Negated so the value reads as a loss. A configured penalty of 50 yields -50.
        /// </summary>
        public float CashPenalty => -ActiveConfig.SpecialOrderPenalty;

        private int daysActive;
        private FactionOrderState state;

        public event Action<FactionOrder, FactionOrderState> StateChanged;
        public event Action<FactionOrder, int> DaysActiveChanged;
        
        public string IdString { get; }

        private ShelterFactionConfigurationData ActiveConfig => copiedFrom == null ? Faction.Config : copiedFrom.Config;

        public FactionOrder(ShelterFaction faction, OrderRequirements orderRequirements, int id)
        {
            Faction = faction;
            OrderRequirements = orderRequirements;
            ID = id;
            // Shows the zero-based ID as one-based, so ID 0 becomes "1#".
            IdString = $"{ID + 1}#";
        }

        public void ResetAndReroll(List<OrderRequirements.RequirementType> availableTypes,
            List<int> availableRecipeIds, List<int> availableProductsIDs)
        {
            // Cleared before the reroll so that reward and penalty go back to this order's own
            // faction config.
            copiedFrom = null;
            DaysActive = 0;
            State = FactionOrderState.Available;
            // Only the requirements are rerolled here. The day and state resets above go through
            // the setters, so listeners see them if the values changed.
            OrderRequirements.Reroll(availableTypes, availableRecipeIds, availableProductsIDs);
        }

        public string GetLocalizedName() =>
            Localization.Get("shelter_specialOrder") + " " + IdString;

        public void CopyOrder(FactionOrder completedFactionOrder)
        {
            copiedFrom = completedFactionOrder.Faction;
            // The requirements are copied by serialising and re-applying. This order keeps its own
            // OrderRequirements instance rather than sharing the source's.
            var requirementsSave = completedFactionOrder.OrderRequirements.CreateSave();
            OrderRequirements.ApplySave(requirementsSave);
            DaysActive = completedFactionOrder.DaysActive;
            // Uses the property setters, so DaysActiveChanged and StateChanged fire on this order
            // when the copied values differ.
            State = completedFactionOrder.State;
        }

        public void ApplySave(Save save)
        {
            // Does not restore copiedFrom. After a load, reward and penalty use this order's own
            // faction config.
            State = save.state;
            DaysActive = save.daysActive;
            OrderRequirements.ApplySave(save.requirementsSave);
        }

        public Save CreateSave()
        {
            return new Save(State, DaysActive, OrderRequirements);
        }

        [Serializable]
        public class Save
        {
            public int daysActive;
            public FactionOrderState state;
            public OrderRequirements.Save requirementsSave;

            [JsonConstructor]
            private Save()
            {
            }

            public Save(FactionOrderState state, int daysActive, OrderRequirements orderRequirements)
            {
                this.state = state;
                this.daysActive = daysActive;
                // Snapshots the requirements at construction time, so later rerolls do not change
                // this save.
                requirementsSave = orderRequirements.CreateSave();
            }
        }
    }
}
