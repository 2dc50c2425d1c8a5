/*
 * Inspector context-menu helpers. One advances the ranking by DayCountToSkip days through NextDay.
 * The other prints each ranking row to the Unity log as "position. name points".
 */
using UnityEngine;

namespace Baking.GameplayFlow
{
	public class BakeryRankingDebug : MonoBehaviour
	{
		private BakeryRanking bakeryRanking => Game.Services.GetService<BakingService>().BakeryRanking;
		[SerializeField] private int DayCountToSkip = 1;

		[ContextMenu("Skip days")]
		public void SkipDays()
		{
			for (int a = 0; a < DayCountToSkip; a++)
			{
				bakeryRanking.NextDay();
			}
		}

		[ContextMenu("Show ranking on debug log")]
		public void ShowRankingOnDebug()
		{
			bakeryRanking.GetRankingList(out var playerCell).ForEach(x => Debug.Log(x.Position + ". " + x.Name + " " + x.Points));
		}

	}
}
