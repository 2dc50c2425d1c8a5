// Stand-in for the gaming-platform layer (BC.GamingPlatforms): leaderboards hold the local user's scores, answered on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BC.GamingPlatforms
{
	public enum GPLeaderboardCollectionType
	{
		Global,
		TopScores,
		UserFriendlyScores,
		GlobalAndDirectFriends
	}

	public enum GPLeaderboardTimeSpan
	{
		AllTime,
		Week,
		Day
	}

	/// <summary>How a submitted score replaces the stored one: keep the higher, keep the lower, or always overwrite.</summary>
	public enum GPLeaderboardScoreSaving
	{
		Highest,
		Lowest,
		Overwrite
	}

	public enum GPUserRelation
	{
		None,
		Self,
		Friend
	}

	public class GPLeaderboardRequest
	{
		public string LeaderboardId { get; set; }
		public GPLeaderboardCollectionType LeaderboardRequestCollectionType { get; set; }
		public GPLeaderboardTimeSpan LeaderboardRequestTimeSpan { get; set; }
	}

	public class GPSimpleLeaderboardSubmit
	{
		public string LeaderboardId { get; }
		public long Score { get; }
		public GPLeaderboardScoreSaving ScoreSaving { get; }

		public GPSimpleLeaderboardSubmit(string leaderboardId, long score, GPLeaderboardScoreSaving scoreSaving = GPLeaderboardScoreSaving.Highest)
		{
			LeaderboardId = leaderboardId;
			Score = score;
			ScoreSaving = scoreSaving;
		}
	}

	public class GPLeaderboardScore
	{
		public string PlayerId { get; set; }
		public string PlayerName { get; set; }
		public long Score { get; set; }
		public int Rank { get; set; }
		public GPUserRelation PlayerRelationToUser { get; set; }
	}

	public class GPLeaderboard
	{
		public string Id { get; set; }
		public GPLeaderboardCollectionType CollectionType { get; set; }
		public GPLeaderboardTimeSpan TimeSpan { get; set; }
		public List<GPLeaderboardScore> Scores { get; set; } = new List<GPLeaderboardScore>();
	}

	public class GPLeaderboards
	{
		private readonly Dictionary<string, long> localScores = new Dictionary<string, long>();
		private readonly List<(GPLeaderboardRequest request, int frame)> pending = new List<(GPLeaderboardRequest, int)>();

		public GPLeaderboards()
		{
			EngineLoop.OnUpdate += DeliverPending;
			EngineLoop.OnReset += pending.Clear;
		}

		internal void Detach()
		{
			EngineLoop.OnUpdate -= DeliverPending;
			EngineLoop.OnReset -= pending.Clear;
		}

		/// <summary>Raised once per accepted request, on a later frame.</summary>
		public event Action<GPLeaderboard> LeaderboardRequested;

		/// <summary>No platform overlay exists.</summary>
		public bool SupportsNativeUi => false;

		public void SubmitScore(GPSimpleLeaderboardSubmit submit)
		{
			if (submit == null || string.IsNullOrEmpty(submit.LeaderboardId))
			{
				return;
			}
			if (localScores.TryGetValue(submit.LeaderboardId, out var old))
			{
				switch (submit.ScoreSaving)
				{
					case GPLeaderboardScoreSaving.Highest:
						if (submit.Score <= old)
						{
							return;
						}
						break;
					case GPLeaderboardScoreSaving.Lowest:
						if (submit.Score >= old)
						{
							return;
						}
						break;
				}
			}
			localScores[submit.LeaderboardId] = submit.Score;
		}

		/// <summary>Accepts the request (true) and answers it on the next frame with the local user's entry.</summary>
		public bool RequestLeaderboard(GPLeaderboardRequest request)
		{
			if (request == null || string.IsNullOrEmpty(request.LeaderboardId))
			{
				return false;
			}
			pending.Add((request, Time.frameCount));
			return true;
		}

		/// <summary>Drops requests for these boards that have not been answered yet.</summary>
		public void UnloadRequestedLeaderboards(IEnumerable<string> leaderboardIds)
		{
			if (leaderboardIds == null)
			{
				return;
			}
			var ids = new HashSet<string>(leaderboardIds);
			pending.RemoveAll(p => ids.Contains(p.request.LeaderboardId));
		}

		public void ShowNativeLeaderboardUi(string leaderboardId)
		{
			Debug.Log("[GamingPlatform] No native leaderboard UI for " + leaderboardId);
		}

		public GPLeaderboard BuildLeaderboard(GPLeaderboardRequest request)
		{
			var board = new GPLeaderboard
			{
				Id = request.LeaderboardId,
				CollectionType = request.LeaderboardRequestCollectionType,
				TimeSpan = request.LeaderboardRequestTimeSpan
			};
			if (localScores.TryGetValue(request.LeaderboardId, out var score))
			{
				var user = GamingPlatformManager.UserInformation;
				board.Scores.Add(new GPLeaderboardScore
				{
					PlayerId = user.GetUserId(),
					PlayerName = user.GetUserName(),
					Score = score,
					Rank = 1,
					PlayerRelationToUser = GPUserRelation.Self
				});
			}
			return board;
		}

		/// <summary>Answers, once per frame of the player loop, the requests made before this frame.</summary>
		internal void DeliverPending()
		{
			var due = pending.Where(p => p.frame < Time.frameCount).ToList();
			foreach (var item in due)
			{
				pending.Remove(item);
				LeaderboardRequested?.Invoke(BuildLeaderboard(item.request));
			}
		}
	}
}
