/*
 * Serializable snapshot of the player's stats. Set copies the values in from the live stats, and
 * AfterLoad pushes them back.
 */
using System.Collections.Generic;

namespace Sushi
{
    [System.Serializable]
    public class SushiPlayerStatsSave : ISavePack
    {
        public int totalExp;
        public int accumulatedExp;
        public int currentLevel;
        public int gachaPoints;
        public MasteryBelt achievedMastery;
        public int guaranteedPrizeProgress;
        public int perkPoints;

        public ISavePack Set(SushiPlayerStats stats)
        {
            totalExp = stats.TotalExp;
            accumulatedExp = stats.AccumulatedExp;
            currentLevel = stats.CurrentLevel;
            gachaPoints = stats.GachaPoints;
            achievedMastery = stats.AchievedBelt;
            // Holds the accumulated coins, not the fractional progress.
            guaranteedPrizeProgress = stats.GuaranteedPrizeAccumulatedCoins;
            perkPoints = stats.PerkPoints;
            return this;
        }

        /// <summary>
        /// If the game service or its stats object is null, the loaded data is not applied
        /// anywhere.
        /// </summary>
        public void AfterLoad()
        {
            Game.CurrentSushiGameService?.PlayerStats?.SetDataFromSave(this);
        }

        public void BeforeSave()
        {
        }

        /// <summary>
        /// Reports that no binary data exists, with id set to int.MinValue.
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
}
