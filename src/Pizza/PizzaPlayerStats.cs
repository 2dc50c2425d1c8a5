/*
 * Tracks the player's total and daily prestige and the prestige level derived from the total,
 * announcing changes through events. AddPrestige raises both counters, then asks the configured
 * progress table for the level matching the new total and fires the level event only when that
 * level differs from the stored one. Values go through the save manager, which the instance joins
 * on Initialize and leaves on Deinitialize, where every value returns to its starting state.
 */
using System;
using Configuration;

namespace Pizza {
	public class PizzaPlayerStats : Initialization.IInitializable, ISaveable {
		public event Action<PizzaPlayerStats> OnStatsLoaded;
		
		public event Action<int> PrestigeChanged;
		
		public event Action<PrestigeLevelInfo> PrestigeLevelChanged;
		
		public int Prestige {
			get; private set;
		} = 0;

		public int PrestigeLevel {
			// -1 matches no configured level, so the first AddPrestige that finds any level fires
			// PrestigeLevelChanged.
			get; private set;
		} = -1;

		public int DailyPrestige {
			get; private set;
		} = 0;

		public bool Initialized {
			get; private set;
		} = false;
		
		public PizzaPlayerStats() {
		}

		public void ResetDaily() {
			this.DailyPrestige=0;
		}

		public void AddPrestige(int prestige) {
			this.DailyPrestige+=prestige;
			this.Prestige+=prestige;
			PrestigeChanged?.Invoke(this.Prestige);
			PrestigeLevelInfo currentPrestigeLevelInfo = Game.Configurations.Pizza.Progress.GetCurrentPrestigeLevelInfo(this.Prestige);
			// A null lookup leaves the level unchanged and fires no level event.
			if (currentPrestigeLevelInfo != null && currentPrestigeLevelInfo.Level != this.PrestigeLevel) {
				this.PrestigeLevel = currentPrestigeLevelInfo.Level;
				PrestigeLevelChanged?.Invoke(currentPrestigeLevelInfo);
			}
		}

		public int GetPlayerTier() {
			PrestigeLevelInfo currentPrestigeLevelInfo = Game.Configurations.Pizza.Progress.GetCurrentPrestigeLevelInfo(this.Prestige);
			// Falls back to tier 0 when no prestige level matches the current total.
			return currentPrestigeLevelInfo?.PlayerTierForPrestigeLevel ?? 0;
		}

		public ISavePack SaveYourself() {
			return new PizzaPlayerStatsSave().Set(this);
		}
		
		/// <summary>
		/// Loaded values replace the current ones directly, with no change events, so OnStatsLoaded
		/// is the only signal that they moved.
		/// </summary>
		public void SetDataFromSave(PizzaPlayerStatsSave saveData) {
			this.Prestige=saveData.prestige;
			this.PrestigeLevel=saveData.prestigeLevel;
			this.DailyPrestige=saveData.dailyPrestige;
			OnStatsLoaded?.Invoke(this);
		}

		public void Initialize(Action initialized) {
			Game.SaveLoadManager.RegisterToSave(this);
			Initialized=true;
		}

		public void Deinitialize() {
			Game.SaveLoadManager.UnregisterFromSave(this);
			this.Prestige=0;
			this.PrestigeLevel=-1;
			this.DailyPrestige=0;
			Initialized=false;
		}

		public bool SaveInDefaultSave => false;
		
		public int SavePriority => 0;
	}
}
