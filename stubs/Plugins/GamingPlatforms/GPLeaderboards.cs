// Stand-in for the gaming-platform layer (BC.GamingPlatforms): leaderboards hold the local user's scores, answered a frame later.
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
		private readonly List<GPLeaderboardRequest> pending = new List<GPLeaderboardRequest>();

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
			pending.Add(request);
			GamingPlatformPump.Ensure(DeliverPending);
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
			pending.RemoveAll(r => ids.Contains(r.LeaderboardId));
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

		/// <summary>Answers every waiting request; returns false when none was waiting.</summary>
		internal bool DeliverPending()
		{
			if (pending.Count == 0)
			{
				return false;
			}
			var requests = pending.ToList();
			pending.Clear();
			foreach (var request in requests)
			{
				LeaderboardRequested?.Invoke(BuildLeaderboard(request));
			}
			return true;
		}
	}

	/// <summary>Runs the platform's deferred work once per frame of the player loop.</summary>
	internal class GamingPlatformPump : MonoBehaviour
	{
		private static GamingPlatformPump instance;
		private readonly List<Func<bool>> work = new List<Func<bool>>();
		private int addedFrame;

		internal static void Ensure(Func<bool> job)
		{
			if (instance == null)
			{
				var go = new GameObject("GamingPlatformPump");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<GamingPlatformPump>();
			}
			if (!instance.work.Contains(job))
			{
				instance.work.Add(job);
			}
			instance.addedFrame = Time.frameCount;
		}

		private void Update()
		{
			// Work added during this frame waits for the next one, as a platform answer would.
			if (Time.frameCount == addedFrame)
			{
				return;
			}
			foreach (var job in work.ToArray())
			{
				if (!job())
				{
					work.Remove(job);
				}
			}
		}
	}
}
