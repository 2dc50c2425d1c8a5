/*
 * Saves the three prestige counters taken from PizzaPlayerStats and, after a load, gives them back
 * through PizzaService, skipping silently if the service or its stats are null.
 */
using System;
using System.Collections.Generic;

namespace Pizza
{
	[Serializable]
	public class PizzaPlayerStatsSave : ISavePack
	{
		public int prestige;
		public int dailyPrestige;
		public int prestigeLevel;

		public ISavePack Set(PizzaPlayerStats stats)
		{
			this.prestige = stats.Prestige;
			this.prestigeLevel = stats.PrestigeLevel;
			this.dailyPrestige = stats.DailyPrestige;
			return this;
		}

		public void AfterLoad()
		{
			Game.Services.GetService<PizzaService>()?.PlayerStats?.SetDataFromSave(this);
		}

		public void BeforeSave()
		{
		}

		public bool BinaryData(out int id, out byte[] data)
		{
			// Returning false with null data and an int.MinValue ID means this pack adds no binary
			// payload.
			data = null;
			id = int.MinValue;
			return false;
		}

		public void DeserializeBinary(Dictionary<int, byte[]> data)
		{
		}
	}
}
