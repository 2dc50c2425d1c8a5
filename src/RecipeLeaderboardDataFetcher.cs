/*
 * Collects leaderboard scores for a set of recipes. For each recipe it asks the platform for two
 * all-time boards, top scores and friend scores, and merges every delivered board into one record
 * per recipe ID. Accepted requests and deliveries are counted; the LeaderboardRequested handler
 * stays subscribed while the counts differ and is removed once they match. The optional callback
 * receives the updated record after each delivered board that carries a recipe ID, not just at the
 * end.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using BC.GamingPlatforms;
using UnityEngine;

public class RecipeLeaderboardDataFetcher
{
    private List<RecipeLeaderboardData> recipesData = new List<RecipeLeaderboardData>();
    private List<int> currentRequests = new List<int>();
    private Action<RecipeLeaderboardData> performOnSingleDataFetch;

    private int numberOfRequestsMade = 0;
    private int numberOfRequestsDelivered = 0;
    
    /// <summary>
    /// Only compares the two counters; the setter does nothing.
    /// </summary>
    public bool Awaitingdata
    {
        get => numberOfRequestsMade != numberOfRequestsDelivered;
        private set {}
    }
    
    void ReInit()
    {
        numberOfRequestsMade = 0;
        numberOfRequestsDelivered = 0;
        currentRequests.Clear();
        recipesData.Clear();
        performOnSingleDataFetch = null;
    }

    public void DiscardCurrentRequests()
    {
        // currentRequests holds one ID per accepted request, so a recipe usually appears twice
        // here.
        var listOfRequests = new string[currentRequests.Count];
        for (int i = 0; i < currentRequests.Count; i++)
        {
            listOfRequests[i] = LeaderboardsManager.recipeLeaderboardPrefix + currentRequests[i];
        }
        
        GamingPlatformManager.Leaderboards.UnloadRequestedLeaderboards(listOfRequests);
        // Resets counters, stored records and the callback, so records from earlier fetches are
        // lost.
        ReInit();
    }
    
    public void FetchRecipesLeaderBoardData(List<int> leaderecipeIds, Action<RecipeLeaderboardData> onComplete = null, bool forcePreviousStop = true)
    {
        // With forcePreviousStop false, counters and records carry over and the new requests add
        // to them, while the callback is still replaced.
        if (forcePreviousStop)
        {
            DiscardCurrentRequests();
        }
        
        performOnSingleDataFetch = onComplete;
        // The handler unsubscribes itself once every request has been delivered. If no request is
        // accepted, the check after the loop unsubscribes it.
        GamingPlatformManager.Leaderboards.LeaderboardRequested -= HandleRecipeLeaderboardData;
        // Removing first keeps the handler from being added twice across repeated calls; removing
        // an absent handler does nothing.
        GamingPlatformManager.Leaderboards.LeaderboardRequested += HandleRecipeLeaderboardData;

        foreach (var leaderBoardID in leaderecipeIds)
        {
            var leaderboardRequests = new GPLeaderboardRequest[]
            {
                new GPLeaderboardRequest
                {
                    LeaderboardId = LeaderboardsManager.recipeLeaderboardPrefix + leaderBoardID,
                    LeaderboardRequestCollectionType = GPLeaderboardCollectionType.TopScores,
                    LeaderboardRequestTimeSpan = GPLeaderboardTimeSpan.AllTime
                },
                
                new GPLeaderboardRequest
                {
                    LeaderboardId = LeaderboardsManager.recipeLeaderboardPrefix + leaderBoardID,
                    LeaderboardRequestCollectionType = GPLeaderboardCollectionType.UserFriendlyScores,
                    LeaderboardRequestTimeSpan = GPLeaderboardTimeSpan.AllTime
                }
            };
            
            for (int i = 0; i < leaderboardRequests.Length; i++)
            {
                // Only accepted requests are counted: for IDs 3 and 7 with both requests accepted,
                // four are made and currentRequests becomes 3, 3, 7, 7.
                if (GamingPlatformManager.Leaderboards.RequestLeaderboard(leaderboardRequests[i]))
                {
                    currentRequests.Add(leaderBoardID);
                    numberOfRequestsMade++;
                }
            }
        }

        CheckIfAllDataFetched();
    }

    public RecipeLeaderboardData GetRecipeLeaderboardData(int recipeID)
    {
        // Returns null until a board for this recipe has arrived; the returned record is the same
        // instance that later deliveries keep updating.
        if (recipesData.Any(data => data.recipeID == recipeID))
        {
            return recipesData.FirstOrDefault(data => data.recipeID == recipeID);
        }

        return null;
    }
    
    private void CheckIfAllDataFetched()
    {
        if (!Awaitingdata) 
        {
            Debug.Log("RecipeLeaderboardDataFetched");
            GamingPlatformManager.Leaderboards.LeaderboardRequested -= HandleRecipeLeaderboardData;
        }
    }
    
    private void HandleRecipeLeaderboardData(GPLeaderboard leaderboard)
    {
        // Null boards and boards whose ID parses to -1 are still counted as delivered below, so
        // they do not leave the fetch waiting.
        if (leaderboard != null)
        {
            var parsedRecipeID = LeaderboardsManager.ParseRecipeLeaderboardKey(leaderboard.Id);
            if (parsedRecipeID != -1)
            {
                // Prevent multiple entries from being returned (when waiting has to be executed before keeping on getting more data)
                
                if (!recipesData.Any(d => d.recipeID == parsedRecipeID))
                {
                    recipesData.Add(new RecipeLeaderboardData()
                    {
                        recipeID = parsedRecipeID,
                        topGlobalScore = 0,
                        topLocalScore = 0,
                        userScore = 0
                    });
                }
            
                var recipeInTheList = recipesData.First(d => d.recipeID == parsedRecipeID);
                
                if (leaderboard.Scores.Count > 0)
                {
                    if (leaderboard.Scores.Any(score => score.PlayerId == GamingPlatformManager.UserInformation.GetUserId()))
                    {
                        recipeInTheList.userScore = (int)leaderboard.Scores.First(score =>
                            score.PlayerId == GamingPlatformManager.UserInformation.GetUserId()).Score;
                    }
                    
                    // Starts from the user's score, which is replaced by the best friend score on
                    // this board when any friend appears.
                    int highestLocalScore = recipeInTheList.userScore;

                    bool localFriendsExist = leaderboard.Scores.Any(user => user.PlayerRelationToUser == GPUserRelation.Friend);
                        
                    if (localFriendsExist)
                    {
                        highestLocalScore = (int)leaderboard.Scores
                            .Where(user => user.PlayerRelationToUser == GPUserRelation.Friend)
                            .Max(userScores => userScores.Score);
                    }
                    
                    // Math.Max merges across both boards: if the top-scores board gives the user
                    // 50 with no friends and the friends board's best friend has 40, topLocalScore
                    // stays 50.
                    recipeInTheList.topLocalScore = Math.Max(recipeInTheList.topLocalScore, highestLocalScore);
                    
                    // Scores are cast to int, and the global best is taken over every entry on the
                    // board, including friends and the user.
                    int highestGlobalScore = (int)leaderboard.Scores.Max(userScores => userScores.Score);
                    recipeInTheList.topGlobalScore = Math.Max(recipeInTheList.topGlobalScore, highestGlobalScore);
                }

                performOnSingleDataFetch?.Invoke(recipeInTheList);
            }
        }

        numberOfRequestsDelivered++;

        CheckIfAllDataFetched();
    }
}
