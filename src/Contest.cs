/*
 * Contest is a ScriptableObject describing a contest: its recipe pool, a fame requirement, how
 * many of those recipes the player must know and a reward id. isPossible combines player fame,
 * known recipes, the last contest recorded by EventsManager and whether a prize was already won.
 * GetInstance produces a runtime copy with a cleared prize and a fresh global id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using WI;

[CreateAssetMenu(fileName = "Contest", menuName = "CS/Contest", order = 99)]
public class Contest : ScriptableObjectExtended<Contest> {

    public List<Recipe> contestRecipes = new List<Recipe>();
    
    public int minFameLevel;
    public int neededRecipes;
    public int ID;
    public int rewardID;
    [Tooltip("An example dish from the contest. Pick something pretty!")]
    public Recipe representativeRecipe;
    [HideInInspector]
    public PrizeType acquiredPrize = PrizeType.None;

    public int LastEncounter { get; set; }

    /// <summary>
    /// All four conditions must hold. Example: fame 3 against minFameLevel 2 passes; known IDs
    /// {1,2,5} and contest IDs {2,5,7} intersect to {2,5}, meeting neededRecipes 2; but if this
    /// contest was last held on day 10, today is day 13 and minSameInterval is 5, then 3 &lt; 5
    /// makes it impossible.
    /// </summary>
    public bool isPossible
    {
        get
        {
            bool correctFame = minFameLevel <= PlayerStats.Me.fameLevel;
            List<int> oppScenes = new List<int>();
            foreach (Recipe recipe in RecipesManager.Me.knownRecipes)
            {
                oppScenes.Add(recipe.ID);
            }

            var contestSces = new List<int>();
            foreach (Recipe recipe in contestRecipes)
            {
                contestSces.Add(recipe.ID);
            }
            // Intersect yields distinct IDs, so a duplicated recipe counts once.
            var intersect = Enumerable.Intersect(oppScenes, contestSces).ToList();
            bool isRecipes = (intersect.Count >= neededRecipes);

            bool greaterInterval = true;
            // The spacing rule applies only when the last contest held was this one; -1 in either
            // field means none is recorded.
            if (EventsManager.Me.LastContestDay != -1 && EventsManager.Me.LastContestID != -1 && EventsManager.Me.LastContestID == ID)
                greaterInterval = (PlayerStats.Me.DayNum - EventsManager.Me.LastContestDay) >= Constants.Me.contestInfos.minSameInterval;
            bool notCompleted = acquiredPrize == PrizeType.None;

            return correctFame && isRecipes && greaterInterval && notCompleted;
        }
    }

    [HideInInspector]
    public int globalId;
    public Contest GetInstance()
    {
        var contest = ScriptableObjectExtended<Contest>.GetInstance(this);
        contest.acquiredPrize = PrizeType.None;
        contest.globalId = Game.SaveLoadManager.GetGlobalId();
        return contest;
    }

    /// <summary>
    /// Falls back to the first recipe in the pool, or null when the pool is empty.
    /// </summary>
    public Recipe GetRepresentativeRecipe()
    {
        if (representativeRecipe != null)
            return representativeRecipe;
        else
        {
            if (contestRecipes.Count > 0)
                return contestRecipes[0];
            else
                return null;
        }
    }

    public string GetLocId()
    {
        return GetLocId(ID);
    }

    /// <summary>
    /// ID 4 gives "contest_4".
    /// </summary>
    public static string GetLocId(int contestId)
    {
        return string.Format("contest_{0}", contestId);
    }
}
