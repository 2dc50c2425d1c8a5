/*
 * Quest reward asset that, when applied, enables the EndGameSwitch station found in the kitchen
 * object container, and provides no reward tiles.
 */
using System.Collections.Generic;

using UnityEngine;
using Configuration;

namespace Shelter
{
	[CreateAssetMenu(fileName = "StationUnlock", menuName = "Shelter/Quest Reward/Station Unlock")]
	public class StationUnlockRewardNode : QuestRewardNode
	{
		[SerializeField] string locId;
		
		public override string LocId => locId;

		public override void Apply()
		{
			var endGameStation = Game.KitchenServices.ObjectContainer.GetObject<EndGameSwitch>();
			// If no station is found, Apply does nothing.
			if(endGameStation != null)
				endGameStation.EnableStation();
		}

		public override List<TileData> GetRewardTiles()
		{
			return null;
		}
	}
}
