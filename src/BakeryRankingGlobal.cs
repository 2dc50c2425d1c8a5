/*
 * Submits the player's like points from the baking service as a score to one platform leaderboard
 * and opens the platform's own UI for that board. RefreshPlayer only re-submits the score.
 */
using BC.GamingPlatforms;
using UnityEngine;
using UnityEngine.UI;
using Baking;

public class BakeryRankingGlobal : MonoBehaviour
{
    const string LeaderboardID = "BakeryRanking";

    public void RefreshPlayer()
    {
        UploadScoreToLeaderboard();
    }

    public void UploadScoreToLeaderboard()
    {
        GamingPlatformManager.Leaderboards.SubmitScore(
            new GPSimpleLeaderboardSubmit(
                LeaderboardID,
                Game.Services.GetService<BakingService>().PlayerStats.LikePoints,
                default(GPLeaderboardScoreSaving)));
    }

    public void ShowOverlayLeaderboards()
    {
        GamingPlatformManager.Leaderboards.ShowNativeLeaderboardUi(LeaderboardID);
    }
}
