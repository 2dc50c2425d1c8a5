/*
 * Tracks the player's baking-mode progress: like points and the tier they map to, perk points,
 * reaction counts per type and source, and the winner flag. Reactions arrive through GainReaction,
 * which converts them to like points using the reaction config. OnDayStarted, hooked to the day
 * flow in Initialize, snapshots perk points and clears the daily like count; ProcessBeforeDayEnd
 * later turns that daily count into cooking points. The object registers with the save system in
 * Initialize and is restored through SetDataFromSave, which then raises OnStatsLoaded.
 */
using WI;
using System;
using System.Collections.Generic;
using System.Linq;
using Baking.GameplayFlow;
using Initialization;
using UnityEngine;

namespace Baking
{
    public class BakingPlayerStats : IInitializable, ISaveable
    {
        public event Action PerkPointsChanged;
        public event Action<BakingPlayerStats> OnStatsLoaded;

        public int LikePoints { get; private set; }
        /// <summary> Like points gained during the current day, reset when a new day starts</summary>
        public int DailyLikePoints { get; private set; }
        public int PerkPoints { get; private set; }
        public BakeryRankingTier CurrentTier { get; private set; }

        //Pair<Source,HowMany>
        public Dictionary<SocialReactionType, Dictionary<SocialReactionSource, int>> GatheredSocialReactions
        {
            get; private set;
        }
        /// <summary>
        /// Sums every source count across all reaction types. GatheredSocialReactions must already
        /// be set, which happens only in InitSocialReactionsDictionary or SetDataFromSave.
        /// </summary>
        public int AllGatheredReactions => GatheredSocialReactions.Values.Sum(reactionsBySource => reactionsBySource.Values.Sum());

        /// <summary>
        /// Once true, OnDayStarted leaves it set; only the setter or a loaded save can clear it.
        /// </summary>
        public bool IsWinner { get; set; } = false;
        public int RankingPositionAtDayStart { get; set; } = 0;
        public bool Initialized { get; private set; }
        public int CurrentDayInitialPerkPointsValue { get; private set; }
        /// <summary>
        /// Perk points gained or spent since the last OnDayStarted snapshot; for example, 12 now
        /// against 10 at day start gives 2.
        /// </summary>
        public int DailyPerkPointsChange => PerkPoints - CurrentDayInitialPerkPointsValue;

        public bool SaveInDefaultSave { get => false; }
        public int SavePriority { get => 0; }

        public BakingPlayerStats()
        {
            if (Application.isPlaying)
            {
                // While playing, starting stats wait until the baking config and its extra player
                // stats exist, because InitStartingStats reads them. Outside play mode they are
                // set at once.
                Game.Coroutines.StartWaitForPredicate(() => Game.Configurations.Baking != null && Game.Configurations.Baking.Common.ExtraPlayerStats != null, InitStartingStats);
            }
            else
            {
                InitStartingStats();
            }
        }

        public int GetGatheredReactions(SocialReactionType type)
        {
            if (GatheredSocialReactions.ContainsKey(type))
            {
                return GatheredSocialReactions[type].Values.Sum();
            }

            return 0;
        }

        /// <summary>
        /// Returns 0 instead of throwing when either the type or the source has no entry.
        /// </summary>
        public int GetGatheredReactionsBySourceType(SocialReactionType type, SocialReactionSource source)
        {
            if (GatheredSocialReactions.ContainsKey(type) && GatheredSocialReactions[type].ContainsKey(source))
            {
                return GatheredSocialReactions[type][source];
            }

            return 0;
        }

        /// <summary>
        /// Credits the cake's value as pastry cash when PlayerStats.Me exists, then returns the
        /// current like points. Like points themselves are not changed here.
        /// </summary>
        public int SellCake(SocialReactionType scoreReaction, float cakeCost)
        {
            // player money from selling cake
            PlayerStats.Me?.ChangeCash(GetCakeValue(cakeCost), PlayerStats.CashType.PASTRY);

            return LikePoints;
        }

        public float GetCakeValue(float cakeCost)
        {
            var extraPlayerStatsConfig = Game.Configurations.Baking.Common.ExtraPlayerStats;

            // Example: a cake cost of 10 with a multiplier of 1.5 yields 15.
            var cakeValue = cakeCost * extraPlayerStatsConfig.BakeBucksGainMultiplier;
            return cakeValue;
        }

        public void GainReaction(SocialReactionType socialReactionType, SocialReactionSource source,
            int numberOfReactions)
        {
            if (!GatheredSocialReactions.ContainsKey(socialReactionType))
            {
                GatheredSocialReactions.Add(socialReactionType, new Dictionary<SocialReactionSource, int>());
            }

            if (!GatheredSocialReactions[socialReactionType].ContainsKey(source))
            {
                GatheredSocialReactions[socialReactionType].Add(source, 0);
            }
            // Reaction counts are recorded even in sandbox mode; only the like points below are
            // zeroed there.
            GatheredSocialReactions[socialReactionType][source] += numberOfReactions;

            var reactionLikePoints = Game.Configurations.Baking.SocialReactions.GetReactionPoints(socialReactionType) * numberOfReactions;

            if (GameManager.Me.GameState.HasFlag(GameState.BakingSandbox))
            {
                reactionLikePoints = 0;
            }

            DailyLikePoints += reactionLikePoints;
            LikePoints += reactionLikePoints;
            // The tier is looked up from the configured ranges by the running total, so it is
            // refreshed on every gain, including gains of zero.
            CurrentTier = Game.Configurations.Baking.Common.PlayerTierRanges[LikePoints];
        }

        public void SubtractPerkPoints(int unsignedValue)
        {
            ChangePerkPoints(-unsignedValue);
        }

        /// <summary>
        /// Positive differences add points and negative ones spend them; no lower bound is
        /// enforced. In sandbox mode the change is dropped, but PerkPointsChanged still fires.
        /// </summary>
        public void ChangePerkPoints(int difference)
        {
            if (GameManager.Me.GameState.HasFlag(GameState.BakingSandbox))
            {
                difference = 0;
            }

            PerkPoints += difference;
            PerkPointsChanged?.Invoke();
        }

        public void ProcessBeforeDayEnd()
        {
            if (DailyLikePoints > 0)
            {
                // Example: 25 daily like points with a multiplier of 0.5 give 12.5, floored to 12
                // cooking points. A day with zero or negative like points awards nothing.
                var bakePointsGain = Mathf.FloorToInt(DailyLikePoints * Game.Configurations.Baking.Common.ExtraPlayerStats.BakePointsGainMultiplier);
                PlayerStats.Me.AddCookingPoints(bakePointsGain);
            }
        }

        public ISavePack SaveYourself()
        {
            return new BakingPlayerStatsSave().Set(this);
        }

        //Day flow.
        private void OnDayStarted()
        {
            // The snapshot is taken before any spending, so DailyPerkPointsChange measures from
            // the start of the day.
            CurrentDayInitialPerkPointsValue = PerkPoints;
            DailyLikePoints = 0;
            if (!IsWinner)
            {
                // Becomes true once the player is ranked first at any day start.
                IsWinner = Game.Services.GetService<BakingService>().BakeryRanking.GetPlayerRankingPosition() == 1;
            }
        }

        /// <summary>
        /// Builds an empty inner dictionary for every SocialReactionType value, so a lookup by type
        /// always finds an entry.
        /// </summary>
        public void InitSocialReactionsDictionary()
        {
            GatheredSocialReactions = new Dictionary<SocialReactionType, Dictionary<SocialReactionSource, int>>();

            foreach (SocialReactionType sp in Enum.GetValues(typeof(SocialReactionType)))
            {
                if (!GatheredSocialReactions.ContainsKey(sp))
                {
                    GatheredSocialReactions.Add(sp, new Dictionary<SocialReactionSource, int>());
                }
            }
        }

        public void SetDataFromSave(BakingPlayerStatsSave saveData)
        {
            LikePoints = saveData.likePoints;
            CurrentTier = Game.Configurations.Baking.Common.PlayerTierRanges[LikePoints];
            PerkPoints = saveData.perkPoints;
            CurrentDayInitialPerkPointsValue = saveData.currentDayInitialPerkPointsValue;
            // The loaded dictionary is used as it is, so types absent from the save have no entry
            // until GainReaction adds one.
            GatheredSocialReactions = saveData.socialReactionsGained;
            IsWinner = saveData.IsWinner;
            RankingPositionAtDayStart = saveData.rankingPositionAtDayStart;
            // Zero stands for an unset position. In that case it falls back to the number of
            // entries in the ranking list.
            if (RankingPositionAtDayStart == 0)
            {
                RankingPositionAtDayStart = Game.Services.GetService<BakingService>().BakeryRanking.GetRankingList(out _).Count;
            }
            // Raised after every field is set, so listeners see a complete state.
            OnStatsLoaded?.Invoke(this);
        }

        public void Initialize(Action initialized)
        {
            Game.SaveLoadManager.RegisterToSave(this);
            // Subscribes only if the day flow already exists at this point; otherwise this call
            // never hooks OnDayStarted.
            if (Game.CurrentBakingGameService.DayFlow != null)
                Game.CurrentBakingGameService.DayFlow.DayStarted += OnDayStarted;
            Initialized = true;
            initialized?.Invoke();
        }

        public void Deinitialize()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);
            if (Game.CurrentBakingGameService.DayFlow != null)
                Game.CurrentBakingGameService.DayFlow.DayStarted -= OnDayStarted;
            Initialized = false;
        }

        /// <summary>
        /// Resets like points and tier, and forces the player's cash and cooking points to the
        /// configured starting values. Perk points and the winner flag are left as they are.
        /// </summary>
        internal void InitStartingStats()
        {
            LikePoints = 0;
            CurrentTier = BakeryRankingTier.Tier1;
            
            
            PlayerStats.Me.ForceSetCash(Game.Configurations.Baking.Common.ExtraPlayerStats.StartingPlayerMoney);
            PlayerStats.Me.ForceSetCP(Game.Configurations.Baking.Common.ExtraPlayerStats.FirstDayBakePoints);
            
            InitSocialReactionsDictionary();
        }
    }
}
