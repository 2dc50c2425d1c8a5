/*
 * Holds the player's career state as one ScriptableObject instance reached through Me: cash, fame
 * and fame level, cooking points, experience and level, milestones, per-day tallies and a history
 * of finished days. Gameplay code feeds it through ChangeCash, ChangeFame, AddCookingPoints and
 * AddExperience. Daily amounts build up in dictionaries and counters until NextDay copies them
 * into a DayHistory, clears them and adds the day's experience to the total, which may call
 * LevelUp. Fame level is applied separately through ChangeFameLevel, which sets the profit
 * multiplier and backup time that the recipe profit and tip formulas read. As its own save pack,
 * BeforeSave copies state out of EventsManager, RecipesManager, Player and the kitchen
 * decorations, and AfterLoad installs the loaded object as the instance and pushes that state
 * back.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Newtonsoft.Json;
using CS.CookingSchool;
using LanleTix;
using TMPro;

using CS.GUI;
using UnityEngine.UI;

namespace WI
{
    [CreateAssetMenu(fileName = "PlayerStats", menuName = "CS/PlayerStats", order = 112)]
    [System.SerializableAttribute]
    public class PlayerStats : ScriptableObjectExtended<PlayerStats>, ISavePack, ISaveable
    {
        /// <summary>
        /// Backing field for Me; replaced only through SetInstance, which also moves the save
        /// registration to the new object.
        /// </summary>
        private static PlayerStats me;

        /// <summary>
        /// ID of the contest queued for the next day at save time; -1 means none, and AfterLoad
        /// reschedules a contest only when this is not -1.
        /// </summary>
        [HideInInspector] public int nextContestID = -1;
        [HideInInspector] public int lastContestID = -1;
        [HideInInspector] public int lastContestDayNum = -1;
        /// <summary>
        /// Availability captured from RecipesManager.GetAvailability in BeforeSave and passed back
        /// to LoadAvailability in AfterLoad.
        /// </summary>
        public List<RecipesManager.AvailabilitySave> savedAvailability = new List<RecipesManager.AvailabilitySave>();
        [HideInInspector] public List<int> pinnedRecipes = new List<int>();

        /// <summary>
        /// Private but marked JsonProperty, so Newtonsoft still writes it while the public Cash
        /// wrapper is JsonIgnore; a fresh asset starts at StartCash.
        /// </summary>
        [JsonProperty] private float cash = StartCash;

        /// <summary>
        /// Copied from the current FameInfo in ChangeFameLevel and multiplied into every
        /// GetRecipeProfit result.
        /// </summary>
        public float recipeProfitMultiplier;
        public string finishSaveName = "endgame";
        /// <summary>
        /// Set by NextDay when the fame total maps to a higher fame level than fameLevel holds.
        /// </summary>
        public bool jurorToAppear;

        /// <summary>
        /// Stored menu margin; AfterLoad clamps it into Constants' minMargin to maxMargin range.
        /// </summary>
        [HideInInspector] public float recipesMarginSave = 0.25f;

        /// <summary>
        /// fame is the raw total, clamped at zero by ChangeFame, while fameLevel changes only
        /// through ChangeFameLevel, so the two can disagree until that method is called.
        /// </summary>
        public int fame;
        public int cookingPoints;
        public int fameLevel;

        /// <summary>
        /// Holds only banked experience; points earned during the day stay in dailyExperience until
        /// SumUpLeveling adds them here.
        /// </summary>
        public int experience;
        public int expLevel;

        /// <summary>
        /// Invoked from LevelUp after the new level has been stored.
        /// </summary>
        public System.Action OnLevelUp;
        /// <summary>
        /// Experience earned today, keyed by source so the DayHistory can show a breakdown;
        /// SumUpLeveling clears it in place.
        /// </summary>
        [JsonProperty] private Dictionary<ExperienceType, int> dailyExperience = new Dictionary<ExperienceType, int>();

        [JsonProperty] public List<DayHistory> dayHistory = new List<DayHistory>();

        /// <summary>
        /// Today's money movement per CashType, signed as passed to ChangeCash; NextDay stores this
        /// dictionary in the DayHistory and ResetDailyStats then swaps in a new one.
        /// </summary>
        [JsonProperty] private Dictionary<CashType, float> dailyCash = new Dictionary<CashType, float>();
        /// <summary>
        /// Saved level state per decoration type, rebuilt in BeforeSave; a null value means no
        /// scene decoration of that type was found.
        /// </summary>
        public Dictionary<KitchenDecoration.DecorationType, KitchenDecoration.DecorationLevelSave> currentDecoration = new Dictionary<KitchenDecoration.DecorationType, KitchenDecoration.DecorationLevelSave>();



        /*SAVE*/
        [HideInInspector] public List<int> knownRecipes;
        /// <summary>
        /// These lists are ID snapshots built from RecipesManager and ProductsManager in
        /// BeforeSave; AfterLoad replaces any that load as null with empty lists.
        /// </summary>
        [HideInInspector] public List<int> upgradedRecipes;
        [HideInInspector] public List<int> listOfAvailableProducts;
        [HideInInspector] public List<BaseCsimEvent> currentEvents;

        /// <summary>
        /// Round-trips RecipesManager.isJurorNext.
        /// </summary>
        [HideInInspector] public bool jurorRecipeShouldBeNext = false;

        [HideInInspector] public float serveTimeSave;
        /// <summary>
        /// Contest and juror day flags captured from EventsManager; jurorRecipeSave is only
        /// refreshed when saving on a juror day.
        /// </summary>
        [HideInInspector] public bool savedDuringContestDay = false;
        [HideInInspector] public bool savedDuringJurorDay = false;
        [HideInInspector] public RecipesManager.RecipeStart jurorRecipeSave = null;
        /// <summary>
        /// Holds RecipesManager.disallowRecipeTrigger as saved; AfterLoad writes it straight back
        /// to that same field.
        /// </summary>
        [HideInInspector] public bool recipesAllowed = false;
        /// <summary>
        /// Prize per event ID from EventsManager.GetEventsPrizes; may load as null, which AfterLoad
        /// replaces with an empty dictionary.
        /// </summary>
        [HideInInspector] public Dictionary<int, PrizeType> acquiredStatues = null;
        [HideInInspector] public List<string> nextDayQueuedEvents;
        [HideInInspector] public List<RecipesManager.RecipeStart> thisDayRecipes;
        /// <summary>
        /// Round-trips RecipesManager.kitchenIsClosing.
        /// </summary>
        public bool kitchenClosingSave = false;
        /// <summary>
        /// When no instance exists yet, the getter calls Reset, which loads one from the "player"
        /// resource and registers it for saving before it is returned.
        /// </summary>
        public static PlayerStats Me
        {
            get
            {
                if (me == null)
                {
                    PlayerStats.Reset();
                }
                return me;
            }
        }

        [JsonIgnore]
        public float Cash
        {
            get
            { return cash; }
            // In sandbox the setter returns before anything changes, so cash stays fixed.
            // Otherwise it stamps income or expense time, raises the first-cash hint on any
            // decrease, and lets the money widget animate from the old value to the new one, which
            // is why cash is assigned last.
            private set
            {
                if (GameManager.Me.GameState.HasFlag(GameState.Sandbox)) return;
                if (value > cash)
                {
                    // Time.unscaledTime is not affected by Time.timeScale, so these stamps keep
                    // advancing while the game is paused.
                    LastIncomeTime = Time.unscaledTime;
                }
                else if (value < cash)
                {
                    Hintorial.Me.Raise(HintorialType.FirstCash, new HintorialArgs("hintorial_firstCash", "hintorial_firstCash_desc"));
                    LastExpenseTime = Time.unscaledTime;
                }
                if (CS.GUI.GUIKitchen.Me.money)
                    CS.GUI.GUIKitchen.Me.money.Change(this.cash, value);
                cash = value;
            }
        }

        /// <summary>
        /// Both stay 0 until the first increase or decrease goes through the Cash setter.
        /// </summary>
        public float LastExpenseTime { get; private set; }
        public float LastIncomeTime { get; private set; }





        /// <summary>
        /// True once expLevel reaches the Level of the last threshold entry; from then on
        /// AddExperience and LevelUp do nothing and SumUpLeveling only discards daily experience.
        /// </summary>
        public bool IsAtMaxLevel { get { return this.expLevel >= Constants.Me.ExperienceLevelsThreshold.Last().Level; } }
        /// <summary>
        /// Today's unbanked experience summed over all sources; 0 when nothing was earned.
        /// </summary>
        public int SummedDailyExp
        {
            get
            {
                return dailyExperience.Sum(d => d.Value);
            }
        }


        [JsonIgnore]
        public int DayNum
        {
            get
            { return dayNum; }
        }

        public float DailyDistance
        {
            get
            {
                return dailyDistance;
            }
        }


        /// <summary>
        /// Cached value: the getter recomputes from safeTime, times the LongerOvertime multiplier
        /// when that skill exists, only after the setter has marked it stale or while the cache is
        /// 0. Example: setting 60 with a multiplier of 1.5 makes every later read return 90 until
        /// the next set.
        /// </summary>
        public float recipeBackupTime
        {
            get
            {
                if (actualRecipeBackupTime == 0 || shouldSetNewTime)
                {
                    actualRecipeBackupTime = safeTime;

                    if (SkillSystem.TryGetSkillStatic(out LongerOvertime skill))
                        actualRecipeBackupTime *= skill.GetMultiplier();

                    shouldSetNewTime = false;
                }
                return actualRecipeBackupTime;
            } set
            {
                shouldSetNewTime = true;
                safeTime = value;
            }
        }

        /// <summary>
        /// Resets experience, level and milestones; the milestone dictionary must exist before
        /// AchieveMilestone writes into it.
        /// </summary>
        public void OnNewGameStart()
        {
            experience = 0;
            expLevel = 0;
            PlayerMilestones = new Dictionary<Milestones, bool>();
        }

        /// <summary>
        /// safeTime is the base value last given to recipeBackupTime; shouldSetNewTime marks
        /// actualRecipeBackupTime as stale so the next read recomputes it.
        /// </summary>
        public float safeTime;
        public bool shouldSetNewTime;
        private float actualRecipeBackupTime = 0f;

        /// <summary>
        /// Raised at the end of ChangeFameLevel with the new FameInfo and whether the level went
        /// up.
        /// </summary>
        public static event Action<FameInfo, bool> OnChangeFameLevel;

        public const float StartCash = 750.0f;


        /// <summary>
        /// Pose fields written from the Player and main camera in BeforeSave and applied back in
        /// AfterLoad; playerHeight is the camera point's local y.
        /// </summary>
        public Vector3 playerPosition = Vector3.zero;
        public Vector3 playerHandPosition = Vector3.zero;
        public float playerHeight;
        public Quaternion playerRotation;
        public Quaternion playerHandRotation;
        public Quaternion cameraRotation;
        public Vector2 playerHandCustomRotation = Vector2.zero;
        /// <summary>
        /// Round-trips RecipesManager.increasedEventChance.
        /// </summary>
        public float eventChance;

        /// <summary>
        /// Per-day counters zeroed by ResetDailyStats; dayNum only goes up, through
        /// ProgressDayCounter.
        /// </summary>
        [JsonProperty] private float dailyFame = 0;
        [JsonProperty] private float dailyDistance = 0;
        [JsonProperty] private float dailyCookingPoints = 0;
        [JsonProperty] private int dayNum = 0;
        /// <summary>
        /// Receives the new DailyFame value on every set, including the reset to 0 at day end.
        /// </summary>
        [JsonIgnore] public System.Action<float> OnFameChange;

        /// <summary>
        /// Broken item counts copied into the DayHistory and zeroed each day.
        /// </summary>
        public float dailyBrokenPlates;
        public float dailyBrokenBottles;

        public float DailyFame { get { return dailyFame; } set { dailyFame = value; if (OnFameChange != null) OnFameChange(value); } }

        public float DailyCP { get { return dailyCookingPoints; } }

        public Dictionary<CashType, float> DailyCash { get { return this.dailyCash; } }

        /// <summary>
        /// LastDay and SecondToLastDay return null when the history holds fewer than one or two
        /// days.
        /// </summary>
        public DayHistory LastDay { get { if (this.dayHistory.Count > 0) return this.dayHistory[this.dayHistory.Count - 1]; return null; } }
        public DayHistory SecondToLastDay { get { if (this.dayHistory.Count > 1) return this.dayHistory[this.dayHistory.Count - 2]; return null; } }


        /// <summary>
        /// A missing key reads as not achieved. May load as null; AfterLoad and OnNewGameStart
        /// create the dictionary.
        /// </summary>
        [JsonProperty] private Dictionary<Milestones, bool> PlayerMilestones;


        /// <summary>
        /// Groups CashType values for GetDailyCashByType; types in neither array, such as CREDIT or
        /// TRADE, count toward neither sum.
        /// </summary>
        public static CashType[] ExpenseTypes = new CashType[] { CashType.CONTAINERS, CashType.PRODUCTS, CashType.TOOLS, CashType.REPAIR };
        public static CashType[] IncomeTypes = new CashType[] { CashType.PROFIT, CashType.TIP };
        /// <summary>
        /// Always false while the first-play tutorial or cooking school is active, whatever is
        /// stored, so milestone-triggered events stay quiet there. A null dictionary or missing key
        /// also gives false.
        /// </summary>
        public bool CheckMilestone(Milestones mile)
        {
            if (FirstPlayTutorial.Active || CS.CookingSchool.CookSchoolManager.Active)
                return false;
            bool returned = false;
            if (this.PlayerMilestones != null)
                this.PlayerMilestones.TryGetValue(mile, out returned);
            return returned;
        }

        /// <summary>
        /// Ignored in sandbox; otherwise assumes PlayerMilestones already exists.
        /// </summary>
        public void AchieveMilestone(Milestones mile)
        {
            if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
            {
                this.PlayerMilestones[mile] = true;
            }
        }

        /// <summary>
        /// Counts every recipe history entry, failed orders included.
        /// </summary>
        public int TotalMealsServed
        {
            get
            {
                return this.recipesHistory.Count;
            }
        }

        /// <summary>
        /// Example: expLevel 2, experience 400, today's 150, and threshold entry 3 with LevelMinExp
        /// 500 gives 550 &gt;= 500, so true. Indexing by expLevel + 1 relies on the threshold list
        /// being ordered by level from 0.
        /// </summary>
        public bool IsDueToLevelUp
        {
            get
            {
                if (this.IsAtMaxLevel)
                    return false;
                return this.experience + this.SummedDailyExp >= Constants.Me.ExperienceLevelsThreshold[expLevel + 1].LevelMinExp;
            }
        }

        public int SavePriority { get { return 103; } }

        public bool SaveInDefaultSave { get { return true; } }
        /// <summary>
        /// Both force setters write the field directly, skipping sandbox checks, timestamps, the
        /// money widget, daily tallies and events.
        /// </summary>
        public void ForceSetCP(int value)
        {
            cookingPoints = value;
        }
        public void ForceSetCash(float value)
        {
            cash = value;
        }
        /// <summary>
        /// Returns early in sandbox unless the cooking school is active. Otherwise it applies the
        /// change through Cash, adds it to today's tally for the type (creating the entry at 0),
        /// then notifies OnCashChanged with the raw delta and type.
        /// </summary>
        public void ChangeCash(float value, CashType type)
        {
            if (GameManager.Me.GameState.HasFlag(GameState.Sandbox) && !CookSchoolManager.Active) return;
            this.Cash += value;
            if (!dailyCash.ContainsKey(type))
                dailyCash.Add(type, 0);
            dailyCash[type] += value;
            if (OnCashChanged != null)
                OnCashChanged(value, type);
        }

        public void ChangeDistance(float value)
        {
            dailyDistance += value;
        }

        /// <summary>
        /// Each dish adds half its stars rounded down, because stars is an int and the division is
        /// integer. Example: dishes with 10, 7, 4 and 1 stars give 5 + 3 + 2 + 0 = 10.
        /// </summary>
        public int SumStars(List<Recipes.RecipeHistory> recipes)
        {
            return recipes.Sum(p => (Mathf.FloorToInt(p.stars / 2)));
        }

        /// <summary>
        /// Assigns a new cash dictionary rather than clearing the old one, so the DayHistory that
        /// NextDay just built keeps its own copy.
        /// </summary>
        public void ResetDailyStats()
        {
            this.dailyCash = new Dictionary<CashType, float>();
            this.dailyDistance = 0;
            this.dailyCookingPoints = 0;
            this.DailyFame = 0;
            this.dailyBrokenBottles = 0;
            this.dailyBrokenPlates = 0;
        }

        public void ProgressDayCounter()
        {
            dayNum++;
        }

        /// <summary>
        /// Closes the current day: grants daily and star experience, snapshots the day into a
        /// DayHistory, advances the counter, clears daily values, archives the snapshot and banks
        /// experience, which can level up. Steps run in this order because the snapshot must read
        /// today's values before they are reset.
        /// </summary>
        public DayHistory NextDay()
        {
            // The daily grant is 0 when EventsManager reports the day as skipped; AddExperience
            // drops zero amounts anyway.
            AddExperience(LanleTix.Singleton<EventsManager>.Me.DaySkipped == false ? Constants.Me.DailyExperience : 0, ExperienceType.Daily);

            // Lazy query: it is evaluated in the DayHistory initializer, while dayNum still holds
            // today, so both order counts see today's dishes.
            var orders = this.recipesHistory.Where(x => x.dayNum == dayNum);
            float reward = 1;
            // Star experience gets the menu rewards multiplier only when the classic game service
            // has a menu service and the second promoted product group is promoted; otherwise it
            // stays 1.
            if (Game.Services.TryGetService<ClassicGameService>(out var service) && service.MenuService != null && CS.GUI.GUIKitchen.Me.BasicCustomMenu.GUIRecipeMenuCreationView.PromotedProductsInfoGroups[1].IsPromoted)
            {
                reward = Game.Configurations.MenuSelectionSettings.RewardsMultiplier;
            }
            var starsSum = SumStars(orders.ToList());
            var expMulti = 1f;
            if (SkillSystem.TryGetSkillStatic(out BetterExpReward skill))
            {
                expMulti = skill.GetExpPerStar();
            }
            // Example: 10 from SumStars, BetterExpReward giving 2 per star and a reward multiplier
            // of 1.5 give (int)(10 * 2 * 1.5) = 30 experience.
            AddExperience((int)(starsSum * expMulti * reward), ExperienceType.Dish_Stars);

            // dailyCash is stored by reference, which is fine because ResetDailyStats swaps the
            // dictionary. dailyExp is copied because SumUpLeveling clears dailyExperience in place
            // and would otherwise empty the snapshot.
            DayHistory newDay = new DayHistory
            {
                dayNum = dayNum,
                dayTime = RecipesManager.Me.ServeTime,
                dailyCash = dailyCash,
                dailyDistance = dailyDistance,
                dailyCP = dailyCookingPoints,
                dailyFame = DailyFame,
                entireCash = Cash,
                entireFame = fame,
                playerFameLevel = fameLevel,
                dailyExp = dailyExperience.CopyObject(),
                playerExperienceLevel = expLevel,
                brokenBottles = dailyBrokenBottles,
                brokenPlates = dailyBrokenPlates,
                ordersReceived = orders.Count(),
                ordersFinished = orders.Where(x => x.failed == false).Count()
            };

            ProgressDayCounter();
            ResetDailyStats();
            dayHistory.Add(newDay);
            // Runs after the snapshot, so the DayHistory records the level held during the day,
            // not one gained from that day's experience.
            SumUpLeveling();

            // Compares the level the current fame total would give with the stored fameLevel; a
            // juror is flagged for any gap without changing fameLevel here.
            if (Constants.Me.GetFameLevelNumber(fame) > fameLevel)
            {
                jurorToAppear = true;
            }


            return newDay;
        }

        /// <summary>
        /// Builds a record-holder day in which each field is the highest value across all archived
        /// days, so values can come from different days. Cash types appear only if some day
        /// recorded them. With an empty history the numeric fields stay at float.MinValue.
        /// </summary>
        public DayHistory MaxDay()
        {
            DayHistory maxDay = new DayHistory();
            maxDay.dailyCash = new Dictionary<CashType, float>();
            maxDay.dailyDistance = float.MinValue;
            maxDay.dailyCP = float.MinValue;
            maxDay.dailyFame = float.MinValue;


            foreach (DayHistory item in dayHistory)
            {
                foreach (CashType type in Enum.GetValues(typeof(CashType)))
                {
                    if (item.dailyCash != null)
                    {
                        if (item.dailyCash.ContainsKey(type))
                        {
                            if (!maxDay.dailyCash.ContainsKey(type))
                                maxDay.dailyCash.Add(type, float.MinValue);
                            if (maxDay.dailyCash[type] < item.dailyCash[type])
                                maxDay.dailyCash[type] = item.dailyCash[type];
                        }
                    }
                }
                if (maxDay.dailyDistance < item.dailyDistance)
                    maxDay.dailyDistance = item.dailyDistance;
                if (maxDay.dailyCP < item.dailyCP)
                    maxDay.dailyCP = item.dailyCP;
                if (maxDay.dailyFame < item.dailyFame)
                    maxDay.dailyFame = item.dailyFame;
            }


            return maxDay;
        }

        /// <summary>
        /// Adds up today's cash entries for each listed type; a type with no entry adds 0, and
        /// duplicates in the list are added each time.
        /// </summary>
        private float GetValueByCashType(Dictionary<CashType, float> values, IEnumerable<CashType> types)
        {
            float earnings = 0;
            foreach (CashType item in types)
            {
                float money = 0;
                if (DailyCash.TryGetValue(item, out money))
                    earnings += money;
            }
            return earnings;
        }

        public float GetDailyCashByType(CashType type)
        {
            return GetValueByCashType(DailyCash, new CashType[1] { type });
        }

        public float GetDailyCashByType(IEnumerable<CashType> types)
        {
            return GetValueByCashType(DailyCash, types);
        }

        /// <summary>
        /// Returns the recipe's CookingPointsGained when stars reach its expAddQualityThreshold,
        /// else 0; an unknown template ID also gives 0.
        /// </summary>
        public int GetExpDelta(int id, int stars)
        {
            Recipe recipe = RecipesManager.Me.GetRecipeTemplate(id);
            if (recipe != null && recipe.expAddQualityThreshold <= stars)
            {
                return recipe.CookingPointsGained;
            }
            return 0;
        }

        /// <summary>
        /// Same rule for a recipe object the caller already has; r must not be null here.
        /// </summary>
        public int GetExpDelta(Recipe r, int score)
        {
            if (r.expAddQualityThreshold <= score)
            {
                return r.CookingPointsGained;
            }
            return 0;
        }

        /// <summary>
        /// Truncates the stored amount toward zero, so -12.7 becomes -12. Returns defaultValue when
        /// the type is missing; dayHistory.dailyCash must be non-null.
        /// </summary>
        public int TryGetCashDailyValue(CashType cashType, DayHistory dayHistory, int defaultValue = 0)
        {
            if (!dayHistory.dailyCash.ContainsKey(cashType))
            {
                return defaultValue;
            }
            return (int)dayHistory.dailyCash[cashType];
        }

        /// <summary>
        /// Drops the amount at max level, in sandbox, or when it is zero or negative; otherwise
        /// adds it to today's bucket for the type, creating the bucket at 0.
        /// </summary>
        public void AddExperience(int delta, ExperienceType type)
        {
            if (!IsAtMaxLevel && !GameManager.Me.GameState.HasFlag(GameState.Sandbox) && delta > 0)
            {
                if (!this.dailyExperience.ContainsKey(type))
                {
                    this.dailyExperience.Add(type, 0);
                }
                this.dailyExperience[type] += delta;
            }
        }

        /// <summary>
        /// Banks today's experience, looks up the level for the new total and calls LevelUp when it
        /// is higher; returns whether that happened. Daily experience is cleared even at max level,
        /// so nothing carries over.
        /// </summary>
        public bool SumUpLeveling()
        {
            bool value = false;

            if (!IsAtMaxLevel)
            {
                experience += this.SummedDailyExp;

                int newLevel = Constants.Me.GetExperienceLevel(this.experience);
                if (newLevel > this.expLevel)
                {
                    LevelUp(newLevel);
                    value = true;
                }
            }
            dailyExperience.Clear();
            return value;
        }

        /// <summary>
        /// Runs the three unlock helpers while expLevel still holds the old level, since they need
        /// both ends of the range, then stores the new level. With debug the total is moved to just
        /// above the new level's minimum so banked experience matches it.
        /// </summary>
        public void LevelUp(int newLevel, bool debug = false)
        {
            if (!IsAtMaxLevel)
            {
                // Example: going from level 2 to 4 awards two skill point grants, checks perks at
                // levels 3 and 4, and unlocks decorations listed for levels 2, 3 and 4.
                AddSkillPointsForLevels(newLevel - this.expLevel);
                UnlockPerksForLevels(this.expLevel, newLevel);
                UnlockDecorationsForLevels(this.expLevel, newLevel);
                this.expLevel = newLevel;
                if (debug)
                {
                    this.experience = Constants.Me.ExperienceLevelsThreshold[expLevel].LevelMinExp + 10;
                }
                if (this.OnLevelUp != null)
                    OnLevelUp();
            }
        }

        /// <summary>
        /// One AddPointsOnNewFameLevel call per level gained; zero or negative counts add nothing.
        /// </summary>
        private void AddSkillPointsForLevels(int levels)
        {
            for (int i = 0; i < levels; i++)
            {
                SkillSystem.Me.AddPointsOnNewFameLevel();
            }
        }

        /// <summary>
        /// Checks each newly reached level, old level excluded, and adds one perk point for every
        /// entry marked UnlockPerk.
        /// </summary>
        private void UnlockPerksForLevels(int oldLevel, int newLevel)
        {
            for (int i = oldLevel + 1; i <= newLevel; i++)
            {
                if (Constants.Me.ExperienceLevelsThreshold[i].UnlockPerk)
                {
                    SkillSystem.Me.PerkPoints++;
                }
            }
        }

        /// <summary>
        /// Covers oldLevel through newLevel inclusive and finds each level's entry by its Level
        /// value rather than by index.
        /// </summary>
        private void UnlockDecorationsForLevels(int oldLevel, int newLevel)
        {
            for (int i = oldLevel; i <= newLevel; i++)
            {
                Constants.LevelsInfo leveslInfo = Constants.Me.ExperienceLevelsThreshold.FirstOrDefault(x => x.Level == i);
                foreach (int decorationId in leveslInfo.DecorationIDs)
                {
                    DecorationManager.Me.UnlockDecoration(decorationId);
                }
            }
        }

        public event Action CookingPointsChanged;

        /// <summary>
        /// In BakingSandbox the amount is forced to 0, yet CookingPointsChanged still fires.
        /// Negative amounts lower the total but never today's tally. In career modes it also checks
        /// once whether the cheapest locked recipe has become affordable.
        /// </summary>
        public void AddCookingPoints(int delta)
        {
            if (GameManager.Me.GameState.HasFlag(GameState.BakingSandbox))
                delta = 0;

            cookingPoints += delta;
            if (delta > 0)
                dailyCookingPoints += delta;
            CookingPointsChanged?.Invoke();

            bool isCareerMode = !GameManager.Me.GameState.HasFlag(GameState.Sandbox)
                && !GameManager.Me.GameState.HasFlag(GameState.Baking)
                && !GameManager.Me.GameState.HasFlag(GameState.BakingSandbox)
                && !GameManager.Me.GameState.HasFlag(GameState.Pizza);
            if (!CheckMilestone(Milestones.FirstRecipeBuyAvailable) && isCareerMode)
            {
                // Orders locked recipes by UnlockCost; with none locked, FirstOrDefault gives null
                // and nothing happens.
                Recipe cheapestRecipe = RecipesManager.Me.lockedRecipes.OrderBy(d => d.UnlockCost).ToList().FirstOrDefault();
                if (cheapestRecipe != null && cheapestRecipe.UnlockCost <= cookingPoints && !FirstPlayTutorial.Active && !CookSchoolManager.Active)
                {
                    AchieveMilestone(Milestones.FirstRecipeBuyAvailable);
                    // The milestone is recorded before the intercom event, so later calls skip
                    // this block and the message is announced only once.
                    LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_BUY_RECIPE_AVAILABLE", Intercom.Speaker.Manager, Intercom.Attitude.Neutral, new string[] { cheapestRecipe.ID.ToString() }, false);
                }
            }
        }

        public float GetNextFameLevelProgress()
        {
            return this.GetNextFameLevelProgress(this.fame);
        }

        /// <summary>
        /// Fraction of the way from the level's minimum fame to the next level's minimum. Example:
        /// minimums 100 and 250 with 160 fame give 60 / 150 = 0.4. Not clamped, so fame outside the
        /// range gives values below 0 or above 1. Returns 1 at the last level or when both minimums
        /// are equal.
        /// </summary>
        public float GetNextFameLevelProgress(int customFame, int level = -1)
        {
            if (level == -1)
                level = this.fameLevel;

            FameInfo currFinfo = Constants.Me.GetFameLevelInfo(level);
            FameInfo nextFinfo = Constants.Me.GetFameLevelInfo(level + 1);

            int currMin = currFinfo.minFame;
            if (nextFinfo != null)
            {
                int nextMin = nextFinfo.minFame;
                if (nextMin == currMin) return 1.0f;

                return (customFame - currMin) / (float)(nextMin - currMin);
            }
            else
            {
                return 1.0f;
            }
        }

        public string GetNextFameLevelProgressString()
        {
            return this.GetNextFameLevelProgressString(this.fame);
        }
        /// <summary>
        /// Same range as text: 160 fame between 100 and 250 gives "60/150"; at the last level the
        /// upper part is "--".
        /// </summary>
        public string GetNextFameLevelProgressString(float customFame, int level = -1)
        {
            if (level == -1)
                level = this.fameLevel;

            FameInfo currFinfo = Constants.Me.GetFameLevelInfo(level);
            FameInfo nextFinfo = Constants.Me.GetFameLevelInfo(level + 1);

            int currMin = currFinfo.minFame;
            if (nextFinfo != null)
            {
                int nextMin = nextFinfo.minFame;

                return (customFame - currMin) + "/" + (nextMin - currMin);
            }
            else
            {
                return (customFame - currMin) + "/--";
            }
        }

        public static event Action InstanceChanged;
        public event CashChangedDelegate OnCashChanged;

        /// <summary>
        /// Loads the "player" asset from Resources, passes it through GetInstance and installs the
        /// result as the instance.
        /// </summary>
        public static void Reset()
        {
            SetInstance(PlayerStats.GetInstance(Resources.Load<PlayerStats>("player")));
        }

        /// <summary>
        /// Replacing an existing instance unregisters the old one from saving and raises
        /// InstanceChanged; the first install raises nothing. The new instance is registered as the
        /// unique save either way.
        /// </summary>
        private static void SetInstance(PlayerStats newInstance)
        {
            if (me != null)
            {
                Game.SaveLoadManager.UnregisterFromSave(me);
                me = newInstance;
                InstanceChanged?.Invoke();
            }
            else
            {
                me = newInstance;
            }
            Game.SaveLoadManager.RegisterToSaveAsUnique(newInstance);
        }

        /// <summary>
        /// Mean of raw stars over all served dishes, or 0 when none were served.
        /// </summary>
        public float GetAverageRecipeStars()
        {
            if (recipesHistory.Count == 0)
                return 0;
            int sum = 0;
            foreach (Recipes.RecipeHistory item in recipesHistory)
            {
                sum += item.stars;
            }
            return sum / (float)recipesHistory.Count;
        }

        /// <summary>
        /// Reads only archived days, so fame gained since the last NextDay is not included; 0 with
        /// no history.
        /// </summary>
        public float GetMaxFame()
        {
            if (dayHistory.Count > 0)
                return dayHistory.Max(x => x.entireFame);

            return 0;
        }

        public int GetMaxFameLevel()
        {
            float fame = GetMaxFame();
            return Constants.Me.GetFameLevelNumber((int)fame);
        }

        /// <summary>
        /// Adds today's running distance because it is only archived at NextDay.
        /// </summary>
        public float GetTotalDistanceTravelledInMeters()
        {
            return dayHistory.Sum(x => x.dailyDistance) + this.dailyDistance;
        }

        /// <summary>
        /// Largest single tip in the recipe history, or 0 when the history is empty.
        /// </summary>
        public float GetHighestTip()
        {
            if (recipesHistory.Count > 0)
                return recipesHistory.Max(x => x.tip);

            return 0;
        }

        #region normal save system

        [HideInInspector] public string cutsceneSave = "";
        public List<Recipes.RecipeHistory> recipesHistory;


        /// <summary>
        /// Reports no binary payload; all of this object's state goes through the regular save.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            id = int.MinValue;
            data = null;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }
        #endregion

        /// <summary>
        /// The object itself is the save pack, so BeforeSave must finish filling the snapshot
        /// fields before it is written.
        /// </summary>
        public ISavePack SaveYourself()
        {
            return this;
        }

        /// <summary>
        /// Copies live state from EventsManager, RecipesManager, ProductsManager, Player, the main
        /// camera and the kitchen decorations into this object's fields so they are written with
        /// it.
        /// </summary>
        public void BeforeSave()
        {
            currentEvents = EventsManager.Me._currentOngoingEvents;
            if (EventsManager.Me.IsJurorDay)
            {
                savedDuringJurorDay = true;
                jurorRecipeSave = EventsManager.Me.GetJurorRecipe();
            }
            savedDuringContestDay = EventsManager.Me.ContestDay;
            if (EventsManager.Me.contestToTrigger != null)
            {
                nextContestID = EventsManager.Me.contestToTrigger.ID;
            }
            else
            {
                nextContestID = -1;
            }
            lastContestID = EventsManager.Me.LastContestID;
            lastContestDayNum = EventsManager.Me.LastContestDay;
            acquiredStatues = EventsManager.Me.GetEventsPrizes();
            nextDayQueuedEvents = EventsManager.Me._eventsToTrigger;
            eventChance = (RecipesManager.Me.increasedEventChance);
            knownRecipes = RecipesManager.Me.knownRecipes.Select(r => r.ID).ToList();
            upgradedRecipes = RecipesManager.Me.upgradedRecipes.Select(r => r.ID).ToList();
            thisDayRecipes = RecipesManager.Me.forThisDayRecipes;
            pinnedRecipes = RecipesManager.Me.pinnedRecipeTemplates;
            savedAvailability = RecipesManager.Me.GetAvailability();
            kitchenClosingSave = RecipesManager.Me.kitchenIsClosing;
            jurorRecipeShouldBeNext = RecipesManager.Me.isJurorNext;

            listOfAvailableProducts = ProductsManager.Me.GetAvailableProductsIDs();
            serveTimeSave = RecipesManager.Me.ServeTime;
            recipesAllowed = RecipesManager.Me.disallowRecipeTrigger;

            playerPosition = Player.Me.transform.position;
            playerRotation = Player.Me.transform.rotation;
            cameraRotation = Camera.main.transform.rotation;
            playerHeight = Player.Me.CameraPoint.localPosition.y;
            playerHandPosition = Player.Me.MainSpawnPoint.transform.position;
            playerHandRotation = Player.Me.MainSpawnPoint.transform.rotation;
            playerHandCustomRotation = Player.Me.HandSpawnPoint.mousePosRotate;

            // Cleared first, then filled with one entry per decoration type: the Save() of the
            // first scene decoration of that type, or null when there is none.
            currentDecoration.Clear();
            foreach (KitchenDecoration.DecorationType item in (KitchenDecoration.DecorationType[])Enum.GetValues(typeof(KitchenDecoration.DecorationType)))
            {
                if (!currentDecoration.ContainsKey(item))
                {
                    KitchenDecoration.DecorationLevelSave decoSave = null;
                    foreach (KitchenDecoration deco in KitchenSceneSetter.Me.KitchenDecoration)
                    {
                        if (deco.type == item)
                        {
                            decoSave = deco.Save();
                            break;
                        }
                    }
                    currentDecoration.Add(item, decoSave);
                }
            }
        }

        /// <summary>
        /// Installs this object as the instance first so Me returns it during the rest of the
        /// restore, then fills in missing collections and pushes the saved state back into the
        /// managers and the player.
        /// </summary>
        public void AfterLoad()
        {
            SetInstance(this);

            if (PlayerMilestones == null)
                PlayerMilestones = new Dictionary<Milestones, bool>();

            // Saves without these fields load them as null; empty collections keep the managers
            // and loops below working.
            if (listOfAvailableProducts == null)
                listOfAvailableProducts = new List<int>();
            if (currentEvents == null)
                currentEvents = new List<BaseCsimEvent>();
            if (nextDayQueuedEvents == null)
                nextDayQueuedEvents = new List<string>();
            if (knownRecipes == null)
                knownRecipes = new List<int>();
            if (upgradedRecipes == null)
                upgradedRecipes = new List<int>();
            if (thisDayRecipes == null)
                thisDayRecipes = new List<RecipesManager.RecipeStart>();
            if (pinnedRecipes == null)
                pinnedRecipes = new List<int>();
            if (dayHistory == null)
                dayHistory = new List<DayHistory>();
            if (dailyCash == null)
                dailyCash = new Dictionary<CashType, float>();
            if (acquiredStatues == null)
                acquiredStatues = new Dictionary<int, PrizeType>();

            // Adds current scene state only for decoration types the save lacks; types already
            // present keep their saved entry.
            foreach (KitchenDecoration.DecorationType item in Enum.GetValues(typeof(KitchenDecoration.DecorationType)))
            {
                if (!currentDecoration.ContainsKey(item))
                {
                    KitchenDecoration.DecorationLevelSave decoSave = null;
                    foreach (KitchenDecoration deco in KitchenSceneSetter.Me.KitchenDecoration)
                    {
                        if (deco.type == item)
                        {
                            decoSave = deco.Save();
                            break;
                        }
                    }
                    currentDecoration.Add(item, decoSave);
                }
            }


            if (recipesMarginSave < Constants.Me.minMargin)
                recipesMarginSave = Constants.Me.minMargin;
            else if (recipesMarginSave > Constants.Me.maxMargin)
                recipesMarginSave = Constants.Me.maxMargin;

            // Recipe settings are restored before ProductsManager unlocks the saved products; the
            // false argument is passed through unchanged.
            RecipesManager.Me.disallowRecipeTrigger = recipesAllowed;
            RecipesManager.Me.LoadAvailability(savedAvailability);
            RecipesManager.Me.RefreshRecipesLists(true);
            RecipesManager.Me.increasedEventChance = eventChance;
            RecipesManager.Me.kitchenIsClosing = kitchenClosingSave;
            RecipesManager.Me.isJurorNext = jurorRecipeShouldBeNext;
            RecipesManager.Me.LoadServeTime(serveTimeSave);
            ProductsManager.Me.UnlockProducts(listOfAvailableProducts, false);


            Player.Me.transform.position = playerPosition;
            Player.Me.transform.rotation = playerRotation;
            Camera.main.transform.rotation = cameraRotation;
            LanleTix.Singleton<EventsManager>.Me._currentOngoingEvents = currentEvents;
            LanleTix.Singleton<EventsManager>.Me._eventsToTrigger = nextDayQueuedEvents;
            LanleTix.Singleton<EventsManager>.Me.LastContestDay = lastContestDayNum;
            LanleTix.Singleton<EventsManager>.Me.LastContestID = lastContestID;
            LanleTix.Singleton<EventsManager>.Me.SetEventsPrizesAcquired(acquiredStatues);
            LanleTix.Singleton<EventsManager>.Me.ContestDay = savedDuringContestDay;
            LanleTix.Singleton<EventsManager>.Me.JurorRecipe = jurorRecipeSave;

            // A saved contest ID is turned back into a scheduled contest for the next day; -1
            // leaves contestToTrigger as is.
            if (nextContestID != -1)
            {
                LanleTix.Singleton<EventsManager>.Me.contestToTrigger = LanleTix.Singleton<EventsManager>.Me.ScheduleContestForNextDay(nextContestID);
            }

            // Only the camera point's height is restored, keeping its current x and z. The hand
            // spawn pose and rotation flag are set before AwakeInitialize and StartInitialize,
            // which run last.
            Player.Me.CameraPoint.localPosition = new Vector3(Player.Me.CameraPoint.localPosition.x, playerHeight, Player.Me.CameraPoint.localPosition.z);
            Player.Me.MainSpawnPoint.transform.position = playerHandPosition;
            Player.Me.MainSpawnPoint.transform.rotation = playerHandRotation;
            Player.Me.HandSpawnPoint.mousePosRotate = playerHandCustomRotation;
            Player.Me.HandSpawnPoint.dontClearMouseRot = true;
            Player.Me.AwakeInitialize();
            Player.Me.StartInitialize();
        }

        public void ChangeFameUpToTests()
        {
            ChangeFame(9);
        }

        public void ChangeFameDownToTests()
        {
            ChangeFame(0);
        }

        /// <summary>
        /// Looks up the fame change for the score at the current fame level, scales it by a skill
        /// multiplier, optionally boosts losses, then multiplies by the recipe's BaseFameGain and
        /// floors. Example: entry -2, loss multiplier 0.5, cheating multiplier 3 and base gain 4
        /// give -2 * 0.5 * 3 * 4 = -12.
        /// </summary>
        public int GetFameDelta(Recipe r, int score, bool enhanceNegativeBonus = false)
        {
            FameInfo fameInfo = Constants.Me.GetFameLevelInfo(fameLevel);
            float multiplier = 1;
            // The skill multiplier applies only when both skills exist; positive entries use the
            // reward skill, zero or negative ones the loss skill.
            if (SkillSystem.TryGetSkillStatic(out BetterFameRewards skillReward) && SkillSystem.TryGetSkillStatic(out SmallerFameLost skillBonus))
                multiplier = fameInfo.fameAdd[score] > 0 ? skillReward.GetMultiplier() : skillBonus.GetMultiplier();

            float bonus = fameInfo.fameAdd[score] * multiplier;
            if (enhanceNegativeBonus && bonus < 0)
                bonus *= Constants.Me.FameCheatingMultiplier;

            // FloorToInt rounds toward negative infinity, so a loss of -2.5 becomes -3, not -2.
            return Mathf.FloorToInt(RecipesManager.Me.GetRecipeTemplate(r.ID).BaseFameGain * bonus);

        }

        /// <summary>
        /// Reports the requested gain to achievements before clamping, keeps fame at 0 or above and
        /// adds only the real change to DailyFame. Example: 3 fame with delta -5 ends at 0 and
        /// DailyFame drops by 3. Returns the FameInfo for the new total but leaves fameLevel
        /// unchanged.
        /// </summary>
        public FameInfo ChangeFame(int delta)
        {
            if (delta > 0)
            {
                AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.GetFame, delta);
            }
            int prev = fame;
            fame += delta;
            if (fame < 0)
            {
                fame = 0;
            }
            DailyFame += this.fame - prev;
            return Constants.Me.GetFameLevelInfo(Constants.Me.GetFameLevelNumber(fame));
        }

        /// <summary>
        /// Each fame level maps to the milestone 2 to the power of its level, so level 3 gives 8,
        /// ThirdStarEarned. The first time a level's milestone is seen it checks for a win, records
        /// it, grants fame experience and creates a reward.
        /// </summary>
        public void CheckFameLevelMilestones()
        {
            if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
            {
                FameInfo fameInfo = Constants.Me.GetFameLevelInfo(fameLevel);
                Milestones mile = (Milestones)(int)Mathf.Pow(2, fameInfo.level);
                if (!CheckMilestone(mile))
                {
                    CheckWin();
                    AchieveMilestone(mile);
                    AddExperience(Constants.Me.StarEarnedExpeirence, ExperienceType.Fame);
                    LanleTix.Singleton<EventsManager>.Me.CreateReward(fameInfo.level, Player.Me.HandSpawnPoint);
                }
            }
        }

        /// <summary>
        /// Stores the new level, then handles the animation, achievements, recipe backup time and
        /// profit multiplier and raises OnChangeFameLevel. With notify off only the animation is
        /// skipped.
        /// </summary>
        public void ChangeFameLevel(FameInfo fameInfo, bool notify = true, bool debug = false)
        {
            bool isFameIncreased = fameInfo.level > this.fameLevel;
            int prevlevel = this.fameLevel;
            this.fameLevel = fameInfo.level;

            if (notify)
                if (isFameIncreased)
                {
                    if (debug)
                    {
                        CS.GUI.FameLevelAnimation.Me.Appear(prevlevel, isFameIncreased);
                    }
                    else
                    {
                        // Outside debug, a level increase shows its animation only after the final
                        // window closes; a decrease shows it at once.
                        CS.GUI.GUIKitchen.Me.finalWindow.OnFinalWindowClosing += delegate
                        {
                            CS.GUI.FameLevelAnimation.Me.Appear(prevlevel, isFameIncreased);
                        };
                    }
                }
                else
                {
                    CS.GUI.FameLevelAnimation.Me.Appear(prevlevel, isFameIncreased);
                }

            if (isFameIncreased)
            {
                AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.GetFameLevel, fameInfo);
            }
            // recipeBackupTime is only reset when LongerRecipeTime exists; its getter may still
            // apply LongerOvertime on top.
            if (SkillSystem.TryGetSkillStatic(out LongerRecipeTime skill))
            {
                recipeBackupTime = fameInfo.recipeBackupTime * skill.GetMultiplier();
            }
            recipeProfitMultiplier = fameInfo.recipeProfitMultiplier;
            if (OnChangeFameLevel != null)
                OnChangeFameLevel(fameInfo, isFameIncreased);
        }

        /// <summary>
        /// Fires once: when the stored fame level equals the last FameInfo's level and
        /// FifthStarEarned is not yet set, it records that milestone, opens the end window, reports
        /// the finished career and saves under finishSaveName one second later.
        /// </summary>
        public void CheckWin()
        {
            FameInfo lastFInfo = Constants.Me.fameInfos.Last();
            if (this.fameLevel == lastFInfo.level && !CheckMilestone(Milestones.FifthStarEarned))
            {
                AchieveMilestone(Milestones.FifthStarEarned);
                CS.GUI.GameEndAnimation.Me.OpenWindow();
                AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.FinishCareer, null);
                Game.Coroutines.StartWaitForSeconds(() => { Game.SaveLoadManager.Save(finishSaveName, ""); }, 1f);
                Debug.Log("EndGame");
            }
        }



        /// <summary>
        /// Counts items in the container that are not ProductPart; a null container gives 0.
        /// </summary>
        int ChecksDishDangerous(Container c)
        {
            int count = 0;
            if (c != null)
            {
                foreach (IMovable item in c.movables)
                    if (item.IsNot<ProductPart>())
                        count++;
            }
            return count;
        }

        public float GetRecipeProfit(int id)
        {
            var recipe = RecipesManager.Me.GetRecipeTemplate(id);
            return GetRecipeProfit(recipe);
        }

        /// <summary>
        /// An explicit modifier argument takes precedence over the recipe's own. Example: profit
        /// 20, fame multiplier 1.2 and modifier 1.5 give 36.
        /// </summary>
        public float GetRecipeProfit(Recipe r, RecipeModifiers recipeModifiers = null)
        {
            float profitMultiplier = 1f;
            if (recipeModifiers != null)
            {
                profitMultiplier = recipeModifiers.profitModifier;
            }
            else if (r.recipeModifiers != null)
            {
                profitMultiplier = r.recipeModifiers.profitModifier;
            }

            return r.Profit * recipeProfitMultiplier * profitMultiplier;
        }



        public float GetRecipeTip(Recipes.RecipeScoreData rh)
        {
            return GetRecipeTip(rh.dishIncome, rh.stars, rh.recipeModifiers, Constants.Me.GetFameLevelInfo(this.fameLevel));
        }

        /// <summary>
        /// Tip is profit times the fame level's tipAdd entry for the star count divided by 50, then
        /// the profit modifier and BetterTips multiplier, rounded to a whole number. Example: 30 *
        /// 10 / 50 = 6, * 1.5 = 9, * 1.2 = 10.8, which rounds to 11.
        /// </summary>
        public float GetRecipeTip(float profit, int stars, RecipeModifiers recipeModifiers, FameInfo fi)
        {
            var tip = (profit * (fi.tipAdd[stars] / 50f));
            if (recipeModifiers != null)
            {
                tip *= recipeModifiers.profitModifier;
            }
            if (SkillSystem.TryGetSkillStatic(out BetterTips skill))
            {
                tip *= skill.GetMultipler();
            }
            return (int)Mathf.Round(tip);
        }

        /// <summary>
        /// Scores the given day's dishes, rolls three podium thresholds and sets a zero-based place
        /// from them, grants rewards and announces the result. The returned list holds the three
        /// thresholds then the player's score; place comes back one-based.
        /// </summary>
        public List<float> GetContestScore(int day, out int place)
        {
            var results = new List<float>();
            List<Recipes.RecipeHistory> recipes = this.recipesHistory.Where(p => p.dayNum == day).ToList();
            place = 25;
            var dishCount = (recipes.Count);
            var jurorDish = recipes.FirstOrDefault(p => p.scoredByCritic);
            float juroreRecipeScore = 0;
            if (jurorDish != null)
            {
                recipes.Remove(jurorDish);
                dishCount--;
                juroreRecipeScore = jurorDish.finalScore;
            }
            // Weighted mean of the day's dish scores, juror dish counted jurorWeight times, scaled
            // by 5. Example: three ordinary dishes scoring 0.8, 0.6, 0.7 plus a juror dish at 0.9
            // with jurorWeight 2 gives (2.1 + 1.8) / (3 + 2) * 5 = 3.9. The divisor uses dishCount
            // reduced by the removed juror dish, so the juror dish counts only through its weight.
            var finalResults = ((recipes.Sum(p => p.finalScore) + juroreRecipeScore * Constants.Me.contestInfos.jurorWeight) / (((1.0f * dishCount) + Constants.Me.contestInfos.jurorWeight)) * 5);
            // Each threshold is its configured value moved by up to about one range width either
            // way, so podium cut-offs differ from contest to contest.
            float place1 = Constants.Me.contestInfos.firstPlace + (UnityEngine.Random.Range(-0.99f, 1f) * Constants.Me.contestInfos.firstPlaceRange);
            float place2 = Constants.Me.contestInfos.secondPlace + (UnityEngine.Random.Range(-0.99f, 1f) * Constants.Me.contestInfos.secondPlaceRange);
            float place3 = Constants.Me.contestInfos.thirdPlace + (UnityEngine.Random.Range(-0.99f, 1f) * Constants.Me.contestInfos.thirdPlaceRange);

            results.Add(place1);
            results.Add(place2);
            results.Add(place3);
            results.Add(finalResults);

            // Example: score 3.9 against thresholds 4.2, 3.6 and 3.0 gives place 1, second on the
            // podium.
            place = finalResults >= place1 ? 0 : finalResults >= place2 ? 1 : finalResults >= place3 ? 2 : 3;
            var contest = LanleTix.Singleton<EventsManager>.Me.Contests.FirstOrDefault(d => d.ID == LanleTix.Singleton<EventsManager>.Me.LastContestID);
            if (place < 3)
            {
                if (contest != null)
                    LanleTix.Singleton<EventsManager>.Me.CreateReward(contest.rewardID, contest.ID, Player.Me.HandSpawnPoint, place, true);
            }
            else
            {
                // Off the podium, the place comes from the score alone: above 4 gives 3, above 3 a
                // random 4 to 10 and above 2 a random 11 to 23, since the int Range excludes its
                // maximum; otherwise last place, 24, with its own message and reward.
                if (finalResults > 4f)
                {
                    place = 3;
                }
                else if (finalResults > 3f)
                {
                    place = UnityEngine.Random.Range(4, 11);
                }
                else if (finalResults > 2f)
                {
                    place = UnityEngine.Random.Range(11, 24);
                }
                else
                {
                    place = 24;
                    LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_CONTEST_LAST_PLACE", Intercom.Speaker.Manager, Intercom.Attitude.Negative, null, true);
                    LanleTix.Singleton<EventsManager>.Me.CreateReward(Constants.Me.contestInfos.ratRewardID, contest.ID, Player.Me.HandSpawnPoint, 0, true);
                }

            }

            if (place < 3)
            {
                LanleTix.Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.Events, null);
            }

            if (place == 0)
            {
                LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_CONTEST_GOLD", Intercom.Speaker.Manager, Intercom.Attitude.Positive, null, true);
            }
            else if (place < 3)
            {
                LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_CONTEST_PODIUM", Intercom.Speaker.Manager, Intercom.Attitude.Positive, null, true);
            }
            else if (place < 4)
            {
                LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_CONTEST_BEHIND_PODIUM", Intercom.Speaker.Manager, Intercom.Attitude.Neutral, null, true);
            }
            else if (place < 24)
            {
                LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_CONTEST_AVERAGE_PLACE", Intercom.Speaker.Manager, Intercom.Attitude.Neutral, null, true);
            }

            // Converts to one-based for the day-end message and the caller, so last place is
            // reported as 25.
            place++;
            LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent("EVENT_CONTEST_DAYEND", Intercom.Speaker.Manager, Intercom.Attitude.Neutral, new string[] { place.ToString() }, true);
            return results;
        }

        /// <summary>
        /// Categories for ChangeCash tallies; the ExpenseTypes and IncomeTypes arrays above group
        /// some of them.
        /// </summary>
        public enum CashType
        {
            PRODUCTS,
            CONTAINERS,
            TOOLS,
            REPAIR,
            PROFIT,
            TIP,
            CREDIT,
            DEPOSIT,
            GODDEVIT,
            DUMMY,
            PASTRY,
            SPECIALORDERS,
            TRADE,
        }

        /// <summary>
        /// Signature of OnCashChanged, receiving the signed amount and category passed to
        /// ChangeCash.
        /// </summary>
        public delegate void CashChangedDelegate(float moneyDelta, CashType cashType);


        /// <summary>
        /// Star milestones are powers of two so CheckFameLevelMilestones can derive them from a
        /// fame level; the others count up from 0x21, above FifthStarEarned. All are used as single
        /// dictionary keys, never combined.
        /// </summary>
        public enum Milestones
        {
            Empty = 0,
            FirstStarEarned = 0x02,
            SecondStarEarned = 0x04,
            ThirdStarEarned = 0x08,
            FourthStarEarned = 0x10,
            FifthStarEarned = 0x20,
            FirstRepairAdvisable = 0x21,
            FirstRecipeBuyAvailable = 0x22,
            FirstRecipeBought = 0x23,
            FirstDishOfTheDay = 0x24,
            LoanInformed = 0x25,
            AllGoldStatuesCollected = 0x26,
            FirstContestOccured = 0x27,
            FailedQuest = 0x28,
            Refund = 0x29,
            DirtyKitchenAtEndDay = 0x2A,
        }

        /// <summary>
        /// Sources used as keys in the daily experience breakdown.
        /// </summary>
        public enum ExperienceType
        {
            Daily,
            Dish_Stars,
            Quest,
            Fame,
            Event,
            Contest,
            Debug
        }

        /// <summary>
        /// One archived day built by NextDay: the day's tallies plus cash, fame and levels at day
        /// end; MaxDay reuses it to hold per-field maxima.
        /// </summary>
        [System.Serializable]
        public class DayHistory
        {
            public int dayNum;
            public int ordersReceived;
            public int ordersFinished;
            public int playerFameLevel;
            public int playerExperienceLevel;
            public Dictionary<CashType, float> dailyCash;
            public Dictionary<ExperienceType, int> dailyExp;
            public float dailyFame;
            public float dailyDistance;
            public float dailyCP;
            public float dayTime;
            public float entireCash;
            public float entireFame;
            public float brokenPlates;
            public float brokenBottles;
        }
    }

}
