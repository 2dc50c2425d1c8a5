/*
 * Builds a ranking of rival bakeries plus the player, ordered by points, and advances rival scores
 * on each day start. Initialize subscribes to the day-start event and loads the rivals from
 * configuration. Each day start first records the player's current position in player stats, then
 * asks every rival to update its points. GetRankingList builds new cells on every call, so
 * positions always come from current points and are never kept between calls. SaveYourself packs
 * the rival list for saving.
 */
using Configuration;
using LanleTix;
using System.Collections.Generic;
using UnityEngine;
using Initialization;
using System.Linq;
using System;
using BC.GamingPlatforms;
using Assets.Scripts.Bakery;

namespace Baking.GameplayFlow
{
	/// <summary>
	/// One row of the ranking; Position is 1-based and is filled in only after sorting.
	/// </summary>
	public class BakeryRankingCell
	{
		public int Position;
		public string Name;
		public int Points;
		public bool IsWinner;
	}

	public class BakeryRanking : IInitializable
	{
		private List<RivalBakery> rivalBakeries;

		public bool Initialized { get; private set; }

		/// <summary>
		/// Rival cells and the player cell are sorted by Points, highest first. OrderByDescending
		/// is stable, so on equal points the player comes after the rivals. Example: rivals on 30
		/// and 10 with the player on 20 give positions 1, 2 (player) and 3. The out cell is the
		/// same instance that sits in the list, so it receives its Position as well.
		/// </summary>
		public List<BakeryRankingCell> GetRankingList(out BakeryRankingCell player)
		{
			List<BakeryRankingCell> ranking = new List<BakeryRankingCell>();
			rivalBakeries.ForEach(_ => ranking.Add(CreateBakeryRankingCell(_)));
			player = CreateBakeryRankingCellBasedOnPlayer();
			ranking.Add(player);
			ranking = ranking.OrderByDescending((BakeryRankingCell value) => value.Points).ToList();
			FillPositionRankingList(ranking);
			return ranking;
		}

		public int GetPlayerRankingPosition()
		{
			// Builds the whole list only to read the player's position from it.
			GetRankingList(out var player);
			return player.Position;
		}

		private void FillPositionRankingList(List<BakeryRankingCell> ranking)
		{
			for (int i = 0; i < ranking.Count; i++)
			{
				ranking[i].Position = i + 1;
			}
		}

		private BakeryRankingCell CreateBakeryRankingCell(RivalBakery rivalBakery)
		{
			return new BakeryRankingCell
			{
				Name = rivalBakery.Name,
				Points = rivalBakery.Points
			};
		}

		/// <summary>
		/// Position 1 is provisional; FillPositionRankingList overwrites it after sorting.
		/// </summary>
		private BakeryRankingCell CreateBakeryRankingCellBasedOnPlayer()
		{
			return new BakeryRankingCell
			{
				Name = GamingPlatformManager.UserInformation.GetUserName(),
				Points = Game.Services.GetService<BakingService>().PlayerStats.LikePoints,
				Position = 1,
				IsWinner = Game.Services.GetService<BakingService>().PlayerStats.IsWinner
			};
		}

		private void OnStartDay()
		{
			NextDay();
		}

		private void FetchDataFromConfiguration()
		{
			Game.Configurations.Baking.Common.GetAllRivalBakeryData().ForEach(rivalData =>
			{
				RivalBakery rivalBakery = new RivalBakery();
				rivalBakery.FillFromData(rivalData);
				rivalBakeries.Add(rivalBakery);
			});
		}

		public void NextDay()
		{
			BakeryRankingCell playerCell;
			// The position is read before the rivals' points change, so it is the standing at the
			// start of the day.
			Game.Services.GetService<BakingService>().BakeryRanking.GetRankingList(out playerCell);
			Game.Services.GetService<BakingService>().PlayerStats.RankingPositionAtDayStart = playerCell.Position;
			rivalBakeries.ForEach(x => x.UpdatePoints());
		}

		public ISavePack SaveYourself()
		{
			BakeryRankingSave pack = new BakeryRankingSave();
			pack.Set(rivalBakeries);
			return pack;
		}

		public void Initialize(Action initialized)
		{
			Game.CurrentGameService.DayFlow.DayStarted += OnStartDay;
			// rivalBakeries stays null until this runs, so GetRankingList, NextDay and
			// SaveYourself need Initialize first.
			rivalBakeries = new List<RivalBakery>();
			FetchDataFromConfiguration();
			Initialized = true;
			initialized?.Invoke();
		}

		public void Deinitialize()
		{
			// Only unsubscribes from day starts; the loaded rival list is kept.
			Game.CurrentGameService.DayFlow.DayStarted -= OnStartDay;
			Initialized = false;
		}
	}
}
