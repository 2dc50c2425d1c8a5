/*
 * Turns gameplay events into platform achievement unlocks and stat increments. Game code calls
 * ExecuteEvent with an Action value and an optional boxed payload, and the switch routes it to one
 * handler. Each handler checks game state (sandbox, the first-play tutorial, the PelneLor mode)
 * and calls GamingPlatformManager.StatsAchievements. Streak and tally counters and the decoration
 * categories bought live in two dictionaries that persist through AchievementsManagerSave. Quest
 * and cooking-school completion is kept in PlayerPrefs instead, under keys built from the
 * serialized id lists.
 */
using BC.GamingPlatforms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Recipes;
using WI;

public class AchievementsManager : LanleTix.Singleton<AchievementsManager>
{
    /// <summary>
    /// Event kinds accepted by ExecuteEvent. Dump and GetAllStar have no case in the switch, so
    /// passing them does nothing.
    /// </summary>
    public enum Action
    {
        RecipeDone,
        Refund,
        GetFame,
        GetFameLevel,
        DishInspector,
        DishUnlocked,
        Money,
        NoRefundDay,
        Repair,
        Decoration,
        Destroy,
        DishUpgrade,
        LightsTurnOff,
        CookSchool,
        Dump,
        FinishTutorial,
        Events,
        FinishCareer,
        SpendSP,
        Run,
        Quest,
        FinishAllDish,
        GetAllStar,
        StarGather,
        StarOnlyDishes,
        StarCollector,
        StarPickUp,
        WinFN,
        LoseFN,
        DestroyCamera
    }

    /// <summary>
    /// Ids of every cooking-school class. Together they define the full set that
    /// COOKSCHOOL_FINISH_ALL needs, and ResetAchievementPlayerPref uses them to build the keys it
    /// clears.
    /// </summary>
    [SerializeField] List<int> cookSchoolIds;
    /// <summary>
    /// Quest ids that DONE_ALL_QUEST requires. Start seeds a PlayerPrefs key for each of them.
    /// </summary>
    [SerializeField] List<int> questIds;

    [HideInInspector]
    public bool isRunning;
    /// <summary>
    /// In-memory streaks and tallies, saved and restored whole through AchievementsManagerSave. The
    /// handlers index these six keys directly, so any dictionary that replaces this one must
    /// contain them.
    /// </summary>
    Dictionary<string, int> counters = new Dictionary<string,int> {
        { "dishesThreeStarsRow", 0 },
        { "dishesUnlocked", 0 },
        { "daysWithoutNeedRefund", 0 },
        { "dishesUpgraded", 0 },
        { "lightTurnOff", 0 },
        { "spendSP", 0 }
    };
    /// <summary>
    /// Records which decoration categories have had a purchase. DECO_BUY_ALL_CATEGORY unlocks once
    /// all five entries are true.
    /// </summary>
    Dictionary<KitchenDecoration.DecorationType, bool> boughtDecoFromCategory = new Dictionary<KitchenDecoration.DecorationType, bool> {
        { KitchenDecoration.DecorationType.WALL_0, false },
        { KitchenDecoration.DecorationType.WALL_1, false },
        { KitchenDecoration.DecorationType.WALL_2, false },
        { KitchenDecoration.DecorationType.FLOOR, false },
        { KitchenDecoration.DecorationType.CEILING, false }
    };
    /// <summary>
    /// Seeds each missing QuestDone_ key with 0 and leaves existing values alone, so progress saved
    /// in PlayerPrefs survives restarts.
    /// </summary>
    void Start()
    {
        foreach (var questId in questIds)
        {
            if (!PlayerPrefs.HasKey("QuestDone_" + questId))
                PlayerPrefs.SetInt("QuestDone_" + questId, 0);
        }
    }

    /// <summary>
    /// Dispatches one event. The payload type must match the action: int for GetFame, Money, Repair
    /// and SpendSP, a bool for LightsTurnOff and a string for Quest. Unboxing a null or wrongly
    /// typed payload throws, except for StarCollector, which treats null as 1.
    /// </summary>
    public void ExecuteEvent(Action action, object o = null)
    {
        switch (action)
        {
            case Action.RecipeDone:
                ActionRecipeDone(o as RecipeHistory);
                break;
            case Action.Refund:
                ActionRefund();
                break;
            case Action.GetFame:
                ActionGetFame((int)o);
                break;
            case Action.GetFameLevel:
                ActionGetFameLevel(o as FameInfo);
                break;
            case Action.DishInspector:
                ActionDishInspector();
                break;
            case Action.DishUnlocked:
                ActionDishUnlocked();
                break;
            case Action.Money:
                ActionMoney((int)o);
                break;
            case Action.NoRefundDay:
                ActionNoRefundDay();
                break;
            case Action.Repair:
                ActionRepair((int)o);
                break;
            case Action.Decoration:
                ActionDecoration((KitchenDecoration.DecorationType)o);
                break;
            case Action.Destroy:
                ActionDestroy();
                break;
            case Action.DishUpgrade:
                ActionDishUpgrade();
                break;
            case Action.LightsTurnOff:
                ActionSwitchLight((bool)o);
                break;
            case Action.CookSchool:
                ActionCookSchool(o as CS.CookingSchool.CookSchoolClass);
                break;
            case Action.FinishTutorial:
                ActionFinishTutorial();
                break;
            case Action.Events:
                ActionEvents();
                break;
            case Action.FinishCareer:
                ActionFinishCareer();
                break;
            case Action.SpendSP:
                ActionSpendSP((int)o);
                break;
            case Action.Run:
                // Each Run event starts a separate 30-second coroutine.
                StartCoroutine(Running(30f));
                break;
            case Action.Quest:
                ActionQuest((string)o);
                break;
            case Action.FinishAllDish:
                FinishAllDish();
                break;
            case Action.StarOnlyDishes:
                GamingPlatformManager.StatsAchievements.UnlockAchievement("CULINARY_MASTER_CHEF");
                break;
            case Action.StarGather:
                StarGather();
                break;
            case Action.StarCollector:
                StarCollect(o == null ? 1 : (int)o);
                break;
            case Action.StarPickUp:
                OnStarPickUp();
                break;
            case Action.WinFN:
                WinFN();
                break;
            case Action.LoseFN:
                LoseFN();
                break;
            case Action.DestroyCamera:
                GamingPlatformManager.StatsAchievements.UnlockAchievement("OFF_THE_AIR");
                break;
        }
    }

    /// <summary>
    /// Checks the results of a won PelneLor round. The time-setting achievements form an else-if
    /// chain, so at most one of those three can unlock per win. Each compares the chosen starting
    /// time to a constant within 0.1 seconds and requires an exact star setting.
    /// </summary>
    void WinFN()
    {
        // Unlocks when more than a quarter of the starting time was used up by meal time as a
        // share, e.g. MealTime 60 against StartingTime 100 gives 1 - 0.6 = 0.4.
        if (1 - PelneLorManager.MealTime / PelneLorManager.StartingTime > 0.25f)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("OVERCLOCKED");
        }

        if (PelneLorManager.SkipCounter == 0)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("I_CAN_DO_IT_ALL");
        }

        if (Math.Abs(Constants.FNMinTimeSetSeconds - PelneLorManager.StartingTime) < 0.1f && StarsController.MaxStars == Constants.minStarCollect)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("NOBODY_GOT_TIME_FOR_THAT");
        }
        else if (Math.Abs(Constants.FNMaxTimeSetSeconds / 2f - PelneLorManager.StartingTime) < 0.1f && StarsController.MaxStars == Constants.maxStarCollect / 2)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("PERFECT_BALANCE");
        }
        else if (Math.Abs(Constants.FNMaxTimeSetSeconds - PelneLorManager.StartingTime) < 0.1f && StarsController.MaxStars == Constants.maxStarCollect)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("I_LIKE_TO_TAKE_IT_SLOW");
        }
    }
    /// <summary>
    /// Unlocks on a loss only if every spawned star was still picked up.
    /// </summary>
    void LoseFN()
    {
        if (StarsController.Me.StarPickUpCount == StarsController.Me.SpawnedStarsCount)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("LOSE_FN");
        }
    }

    public void FinishAllDish()
    {
        if (GameManager.Me.GameState.HasFlag(GameState.PelneLor))
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("FN_ALL_RECIPES");
        }
    }
    /// <summary>
    /// Unlocks NO_MATTER_THE_COST when at least 40% of spawned stars were picked up and the star
    /// setting is 10 or more, e.g. 4 of 10 gives 0.4. The second check needs as many starred
    /// finished recipes as there are dishes in the round.
    /// </summary>
    void StarGather()
    {
        // The 1f factor forces float division, so 3 of 8 gives 0.375 rather than 0.
        var perCent = StarsController.Me.StarPickUpCount * 1f / StarsController.Me.SpawnedStarsCount;

        if (perCent >= 0.4f && StarsController.MaxStars >= 10)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("NO_MATTER_THE_COST");
        }
        
        
        if(PelneLorManager.Me.DishFinished.RecipeFished.Count(c => c.stars > 0) == PelneLorManager.Me.PelnelorDish.Count)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("CHIEF_SUPREME");
        }
    }

    void StarCollect(int conter = 1)
    {
        GamingPlatformManager.StatsAchievements.IncrementStatForAchievements("STAR_COLLECTION", conter);
    }

    /// <summary>
    /// The tiers are cumulative. Picking up all 30 of 30 spawned stars unlocks all three, while 15
    /// of 15 unlocks only the first.
    /// </summary>
    void OnStarPickUp()
    {
        int currentStars = StarsController.Me.StarPickUpCount;

        if (currentStars == StarsController.Me.SpawnedStarsCount)
        {
            if (currentStars >= 10)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("I_WANT_TO_BE_THE_VERY_BEST");
            }
            if (currentStars >= 20)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("SEARCHING_FAR_AND_WIDE");
            }
            if (currentStars >= 30)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("GOTTA_CATCH_THEM_ALL");
            }
        }
    }

    /// <summary>
    /// Sets quest and cooking-school flags back to 0 but leaves absent keys absent. In both cases
    /// the all-done checks then fail.
    /// </summary>
    public void ResetAchievementPlayerPref()
    {
        foreach (var questId in questIds)
        {
            if (PlayerPrefs.HasKey("QuestDone_" + questId))
                PlayerPrefs.SetInt("QuestDone_" + questId, 0);
        }

        foreach (var i in cookSchoolIds)
        {
            if (PlayerPrefs.HasKey($"DoneCookSchool_{i}"))
            {
                PlayerPrefs.SetInt($"DoneCookSchool_{i}", 0);
            }
        }
    }

    /// <summary>
    /// Handles one finished dish. Only DISH_FIRST_N and the max-star block at the end also run in
    /// sandbox.
    /// </summary>
    private void ActionRecipeDone(RecipeHistory r)
    {
        GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_FIRST_N");

        //not need in sandbox
        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            // A dish counts as on time when its time does not exceed the recipe's estimated time,
            // equality included.
            if (r.time <= RecipesManager.Me.GetRecipeEstimatedTime(r.ID))
            {
                GamingPlatformManager.StatsAchievements.IncrementStatForAchievements("DISHES_ON_TIME", 1);
            }
            // The streak counter grows on each dish with a star value of at least 6 and resets to
            // 0 on any lower one. For example, values 6, 8, 6 unlock at the third dish, while 6,
            // 8, 4, 6 restart the count.
            if (r.stars >= 6)
            {
                counters["dishesThreeStarsRow"]++;

                if (counters["dishesThreeStarsRow"] >= 3)
                {
                    GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_THREE_STARS_3_ROW");
                }
            }
            else
            {
                counters["dishesThreeStarsRow"] = 0;
            }

            if (r.stars >= 8 && r.time <= RecipesManager.Me.GetRecipeEstimatedTime(r.ID))
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_FOUR_STARS_ON_TIME");
            }
            if (FirstPlayTutorial.Me?.GetFirstPlayFinished() ?? false)
            {
                // Reads the tip from the newest recipesHistory entry rather than from r, so this
                // assumes the finished dish was already appended to the history. The tip is
                // rounded to an int, and only positive tips are added.
                int tip = (int)Mathf.Round(PlayerStats.Me.recipesHistory[PlayerStats.Me.recipesHistory.Count - 1].tip);
                if (tip > 0)
                {
                    GamingPlatformManager.StatsAchievements.IncrementStatForAchievements("TIP_TOTAL", tip);
                }
            }
        }
        if (r.stars == Constants.Me.maxStars)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_FIVE_STARS_N");

            // The per-recipe achievement name is built from the recipe ID, e.g. FIVE_STARS_12.
            GamingPlatformManager.StatsAchievements.UnlockAchievement($"FIVE_STARS_{r.ID}");

            // Passes the recipe ID, the A_DISHES_FIVE_STAR stat and the mask of all recipes keyed
            // to DISH_FIVE_STARS_ALL to the shared bit-stat helper.
            GamingPlatformUtils.UpdateBitStat(
                 GamingPlatformManager.StatsAchievements,
                 "A_DISHES_FIVE_STAR",
                 true,
                 r.ID,
                 new KeyValuePair<string, int[]>(
                     "DISH_FIVE_STARS_ALL",
                     RecipesManager.Me.allRecipesBitMask
                 )
            );
        }
    }

    /// <summary>
    /// Counts the refund and adds the latest history entry's profit, rounded, to S_REFUND. The
    /// history must not be empty.
    /// </summary>
    private void ActionRefund()
    {
        if (GameManager.Me.GameState.HasFlag(GameState.Sandbox))
            return;

        GamingPlatformManager.StatsAchievements.IncrementStatForAchievements("DISHES_REFUNDS", 1);

        RecipeHistory lastHistory = PlayerStats.Me.recipesHistory[PlayerStats.Me.recipesHistory.Count - 1];
        var profit = Mathf.RoundToInt(lastHistory.profit);
        GamingPlatformManager.StatsAchievements.IncrementStatForAchievements("S_REFUND", profit);
    }

    private void ActionGetFame(int delta)
    {
        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            if (FirstPlayTutorial.Me?.GetFirstPlayFinished() ?? false)
            {
                GamingPlatformManager.StatsAchievements.IncrementStatForAchievements("GAINED_FAME_POINTS", delta);
            }
        }
    }

    private void ActionGetFameLevel(FameInfo fameInfo)
    {
        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement($"FAME_LEVEL_{fameInfo.level}");
        }
    }

    private void ActionDishInspector()
    {
        // The last history entry is read before the sandbox check, so the history must hold at
        // least one entry even in sandbox.
        RecipeHistory lastHistory = PlayerStats.Me.recipesHistory[PlayerStats.Me.recipesHistory.Count - 1];

        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            if (lastHistory.stars >= 8)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_FOUR_STARS_INSPECTOR");
            }
            if (lastHistory.stars == 10)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_FIVE_STARS_INSPECTOR");
            }
            if (lastHistory.stars == 2)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_ONE_STAR_INSPECTOR");
            }
        }
    }
    /// <summary>
    /// Counts unlocks made after the first-play tutorial within the saved session counter. The
    /// strict comparisons mean unlocks 1, 5, 15 and 25 cross the thresholds, e.g. the fifth unlock
    /// makes the count 5, which is greater than 4.
    /// </summary>
    private void ActionDishUnlocked()
    {
        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            if (FirstPlayTutorial.Me?.GetFirstPlayFinished() ?? false)
            {
                counters["dishesUnlocked"]++;

                if (counters["dishesUnlocked"] > 0)
                {
                    GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_UNLOCKED");
                }
                if (counters["dishesUnlocked"] > 4)
                {
                    GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_UNLOCKED_5");
                }
                if (counters["dishesUnlocked"] > 14)
                {
                    GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_UNLOCKED_15");
                }
                if (counters["dishesUnlocked"] > 24)
                {
                    GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_UNLOCKED_25");
                }
                // DISH_UNLOCKED_ALL depends on the recipe manager's locked list being empty, not
                // on this counter.
                if (RecipesManager.Me.lockedRecipes.Count == 0)
                {
                    GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_UNLOCKED_ALL");
                }
            }
        }
    }

    private void ActionMoney(int profit)
    {
        if (GameManager.Me.GameState.HasFlag(GameState.Sandbox))
            return;

        GamingPlatformManager.StatsAchievements.IncrementStatForAchievements("S_MONEY", Mathf.RoundToInt(profit));
    }

    /// <summary>
    /// Ends a day. A day counts when at least four of that day's recipes needed no refund. Each
    /// such day extends the streak and unlocks NO_REFUND_DAY, and any other day resets the streak,
    /// so three qualifying days in a row unlock the streak achievement.
    /// </summary>
    private void ActionNoRefundDay()
    {
        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            if (FirstPlayTutorial.Me?.GetFirstPlayFinished() ?? false)
            {
                List<RecipeHistory> thisDayRecipes = new List<RecipeHistory>();
                foreach (var recipe in PlayerStats.Me.recipesHistory)
                    if (recipe.dayNum == PlayerStats.Me.DayNum && !recipe.refundNeeded)
                        thisDayRecipes.Add(recipe);

                if (thisDayRecipes.Count >= 4)
                {
                    GamingPlatformManager.StatsAchievements.UnlockAchievement("NO_REFUND_DAY");

                    counters["daysWithoutNeedRefund"]++;
                    if (counters["daysWithoutNeedRefund"] >= 3)
                    {
                        GamingPlatformManager.StatsAchievements.UnlockAchievement("NO_REFUND_3_DAYS_ROW");
                    }
                }
                else
                {
                    counters["daysWithoutNeedRefund"] = 0;
                }
            }
        }
    }

    private void ActionRepair(int price)
    {
        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            if (FirstPlayTutorial.Me?.GetFirstPlayFinished() ?? false)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("REPAIR_FIRST");

                GamingPlatformManager.StatsAchievements.IncrementStatForAchievements("REPAIR_COUNT", 1);
                GamingPlatformManager.StatsAchievements.IncrementStatForAchievements("REPAIR_TOTAL_COST", price);
            }
        }
    }

    /// <summary>
    /// Marks the category bought and then scans all categories.
    /// </summary>
    private void ActionDecoration(KitchenDecoration.DecorationType type)
    {
        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("DECO_BUY");

            boughtDecoFromCategory[type] = true;

            int counter = 0;
            // The scan breaks at the first category not yet bought, so the counter can only reach
            // Count, 5 here, when every entry is true.
            foreach (var cat in boughtDecoFromCategory)
            {
                if (cat.Value == false)
                    break;

                counter++;
                if (counter == boughtDecoFromCategory.Count)
                {
                    GamingPlatformManager.StatsAchievements.UnlockAchievement("DECO_BUY_ALL_CATEGORY");
                }
            }
        }
    }

    /// <summary>
    /// DESTROY_5 depends on how many stands are currently broken, not on a running count of destroy
    /// events.
    /// </summary>
    private void ActionDestroy()
    {
        if (FirstPlayTutorial.Me?.GetFirstPlayFinished() ?? false)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("DESTROY");

            if (Game.KitchenServices.Stands.BrokenStands.Count >= 5)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("DESTROY_5");
            }
        }
    }

    private void ActionDishUpgrade()
    {
        GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_UPGRADE");

        counters["dishesUpgraded"]++;
        if (counters["dishesUpgraded"] >= 5)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_UPGRADE_5");
        }
        if (counters["dishesUpgraded"] >= 15)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_UPGRADE_15");
        }
        if (counters["dishesUpgraded"] >= 25)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_UPGRADE_25");
        }
        if (RecipesManager.Me.lockedRecipes.Count == 0)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("DISH_UPGRADE_ALL");
        }
    }

    /// <summary>
    /// Each light turned off adds one and each one turned back on subtracts one. The counter
    /// therefore tracks lights off at once, and six at the same time unlocks LIGHTS_OFF.
    /// </summary>
    private void ActionSwitchLight(bool isTurningOff)
    {
        if (isTurningOff)
        {
            counters["lightTurnOff"]++;
        }
        else
        {
            counters["lightTurnOff"]--;
        }

        if (counters["lightTurnOff"] >= 6)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("LIGHTS_OFF");
        }
    }

    /// <summary>
    /// Stores this class as done in PlayerPrefs before checking the whole list, so finishing the
    /// last class unlocks COOKSCHOOL_FINISH_ALL in the same call.
    /// </summary>
    private void ActionCookSchool(CS.CookingSchool.CookSchoolClass finishedCookSchool)
    {
        GamingPlatformManager.StatsAchievements.UnlockAchievement("COOKSCHOOL_FINISH");

        PlayerPrefs.SetInt("DoneCookSchool_" + finishedCookSchool.id, 1);

        bool finishedAllCookSchool = true;
        // A missing key or a value other than 1 both mark the set unfinished, and the loop stops
        // at the first such id.
        foreach (var i in cookSchoolIds)
        {
            if (PlayerPrefs.HasKey($"DoneCookSchool_{i}"))
            {
                if (PlayerPrefs.GetInt($"DoneCookSchool_{i}") != 1)
                {
                    finishedAllCookSchool = false;
                }
            }
            else
            {
                finishedAllCookSchool = false;
            }

            if (!finishedAllCookSchool)
                break;
        }

        if (finishedAllCookSchool)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("COOKSCHOOL_FINISH_ALL");
        }
    }

    /// <summary>
    /// Counts dishes with a star value of at least 8 across the whole history and stops once the
    /// third is found. With no such dish the loop just runs to the end.
    /// </summary>
    private void ActionFinishTutorial()
    {
        GamingPlatformManager.StatsAchievements.UnlockAchievement("FINISH_TUTORIAL");

        int recipeWithEnoughtStars = 0;
        foreach (var i in PlayerStats.Me.recipesHistory)
        {
            if (i.stars >= 8)
                recipeWithEnoughtStars++;

            if (recipeWithEnoughtStars >= 3)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("3_DISHES_4_STARS_IN_FIRST_2_DAYS");
                break;
            }
        }
    }

    /// <summary>
    /// Returns on the first contest that has neither a gold prize nor the rat reward ID, so
    /// GOLD_STATUE_ALL needs all contests to pass. An empty contest list unlocks it immediately.
    /// </summary>
    private void ActionEvents()
    {
        GamingPlatformManager.StatsAchievements.UnlockAchievement("GOLD_STATUE");

        foreach (var i in EventsManager.Me.Contests)
        {
            if (i.acquiredPrize != PrizeType.Gold && i.rewardID != Constants.Me.contestInfos.ratRewardID)
                return;
        }

        GamingPlatformManager.StatsAchievements.UnlockAchievement("GOLD_STATUE_ALL");
    }

    /// <summary>
    /// Each career achievement unlocks when CheckMilestone returns false for its milestone.
    /// </summary>
    private void ActionFinishCareer()
    {
        if (SkillSystem.Me.GetAllUnlockedPerks().Count == 0 && SkillSystem.Me.GetAllUnlockedSkills().Count == 0)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("FINISH_WITHOUT_SKILLS_PERKS");
        }

        if (!PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.Refund))
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("NO_REFUND_CARRER");
        }

        if (!PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.FailedQuest))
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("FINISH_WITH_ALL_QUESTS_PASS");
        }

        if (!PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.DirtyKitchenAtEndDay))
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("KITCHEN_CLEAN_AFTER_DAY");
        }

    }

    /// <summary>
    /// Adds every SP spend to a running total that is saved across sessions, e.g. spends of 100 and
    /// 60 reach 160 and unlock 150_SP.
    /// </summary>
    private void ActionSpendSP(int lastSpendSP)
    {
        counters["spendSP"] += lastSpendSP;

        if (counters["spendSP"] >= 150)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("150_SP");
        }
    }

    /// <summary>
    /// Unlocks RUNNER after time seconds of unbroken movement, counted in scaled frame time. A
    /// frame with zero walk acceleration or no move input ends the coroutine with no unlock.
    /// </summary>
    public IEnumerator Running(float time)
    {
        isRunning = true;
        float timer = 0;

        while (time > timer)
        {
            timer += Time.deltaTime;

            if (Player.Me.currentWalkAcc == 0 || !IsPressedMovingInput())
            {
                isRunning = false;
                yield break;
            }

            yield return null;
        }

        isRunning = false;
        GamingPlatformManager.StatsAchievements.UnlockAchievement("RUNNER");
    }

    bool IsPressedMovingInput()
    {
        return Game.Input.MoveHorizontal.GetAxis(false) != 0 || Game.Input.MoveVertical.GetAxis(false) != 0;
    }

    /// <summary>
    /// Marks the quest done under the payload string, then applies the same all-ids check as the
    /// cooking schools, over questIds.
    /// </summary>
    void ActionQuest(string o)
    {
        PlayerPrefs.SetInt("QuestDone_" + o, 1);

        bool finishedAll = true;
        foreach (var d in questIds)
        {
            if (PlayerPrefs.HasKey("QuestDone_" + d))
            {
                if (PlayerPrefs.GetInt("QuestDone_" + d) != 1)
                {
                    finishedAll = false;
                }
            }
            else
            {
                finishedAll = false;
            }

            if (!finishedAll)
                break;
        }

        if (finishedAll)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement("DONE_ALL_QUEST");
        }
    }

    /// <summary>
    /// Hands the live dictionaries to the save pack, so the pack holds references to the same
    /// objects this manager keeps updating.
    /// </summary>
    public ISavePack SaveYourself()
    {
        return new AchievementsManagerSave
        {
            counters = counters,
            boughtDecoFromCategory = boughtDecoFromCategory
        };
    }

    public class AchievementsManagerSave : ISavePack
    {
        public Dictionary<string, int> counters;
        public Dictionary<KitchenDecoration.DecorationType, bool> boughtDecoFromCategory;

        /// <summary>
        /// Replaces the singleton's dictionaries with the loaded ones.
        /// </summary>
        public void AfterLoad()
        {
            LanleTix.Singleton<AchievementsManager>.Me.counters = counters;
            LanleTix.Singleton<AchievementsManager>.Me.boughtDecoFromCategory = boughtDecoFromCategory;
        }

        public void BeforeSave() { }

        /// <summary>
        /// Returns false, with null data and int.MinValue as the id, meaning this pack has no
        /// binary payload. DeserializeBinary below ignores its input to match.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data) { }
    }
}
