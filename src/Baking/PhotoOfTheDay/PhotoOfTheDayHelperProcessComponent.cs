/*
 * Computes how many reactions of each type a photographed cake earns, plus the perk-point reward,
 * from configuration tables keyed by the player's current bakery tier. The reaction total comes
 * from the tier and from how many of the cake's top hashtags match today's hashtags. Each reaction
 * type then takes a percentage of that total, chosen by tier, reaction type and cake complexity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking.PhotoOfTheDay
{
    public class PhotoOfTheDayHelperProcessComponent : MonoBehaviour
    {
        /// <summary>
        /// The perk reward depends only on the current tier.
        /// </summary>
        public int GetPerkPointsAmonut()
        {
            BakeryRankingTier bakeryRankingTier = GetCurrentBakeryRankingTier();
            return Game.Configurations.Baking.Perks.GetPerkPointsRewardForPhotoOfTheDay(bakeryRankingTier);
        }

        /// <summary>
        /// Each count is the base total times that type's fraction, rounded; a base of 50 with a
        /// Like value of 40 gives 50 * 0.40 = 20 Likes. Mathf.RoundToInt sends exact halves to the
        /// even integer, so 12.5 becomes 12. The result always has the four keys Like, Wow, Haha
        /// and Heart.
        /// </summary>
        public Dictionary<SocialReactionType, int> GetReactionsAmount(Cake cake)
        {
            int reactionsAmountByTierAndPairedHashtags = GetReactionsAmountByTierAndPairedHashtags(cake);
            Dictionary<SocialReactionType, float> reactionsAmountByComplexityAndSocialReactions = GetReactionsAmountByComplexityAndSocialReactions(cake);

            int likeAmount = Mathf.RoundToInt(reactionsAmountByTierAndPairedHashtags * reactionsAmountByComplexityAndSocialReactions[SocialReactionType.Like]);
            int wowAmount = Mathf.RoundToInt(reactionsAmountByTierAndPairedHashtags * reactionsAmountByComplexityAndSocialReactions[SocialReactionType.Wow]);
            int hahaAmount = Mathf.RoundToInt(reactionsAmountByTierAndPairedHashtags * reactionsAmountByComplexityAndSocialReactions[SocialReactionType.Haha]);
            int heartAmount = Mathf.RoundToInt(reactionsAmountByTierAndPairedHashtags * reactionsAmountByComplexityAndSocialReactions[SocialReactionType.Heart]);

            return new Dictionary<SocialReactionType, int>()
            {
                { SocialReactionType.Like, likeAmount },
                { SocialReactionType.Wow, wowAmount },
                { SocialReactionType.Haha, hahaAmount },
                { SocialReactionType.Heart, heartAmount }
            };
        }

        private int GetReactionsAmountByTierAndPairedHashtags(Cake cake)
        {
            BakingPhotoOfTheDayConfiguration configuration = Game.Configurations.Baking.PhotoOfTheDay;

            BakeryRankingTier currentBakeryRankingTier = GetCurrentBakeryRankingTier();

            int amountOfPairedHashtags = GetCountOfPairedCakeAndDailyHashtags(cake);

            // Yields 0 when the table has no row for this tier and match count, which makes every
            // reaction count 0. Otherwise the value can include a random modifier.
            return configuration.ReactionsAmountData[currentBakeryRankingTier, amountOfPairedHashtags];
        }

        private int GetCountOfPairedCakeAndDailyHashtags(Cake cake)
        {
            IReadOnlyList<string> todayHashtags = Game.Services.GetService<BakingService>().DayHashtags.TodayHashtags;
            List<string> cakeHastags = new List<string>(cake.GetTopHashtags().Keys);

            // Intersect removes duplicates, so each of today's hashtags counts at most once.
            return todayHashtags.Intersect(cakeHastags).Count();
        }

        private Dictionary<SocialReactionType, float> GetReactionsAmountByComplexityAndSocialReactions(Cake cake)
        {
            BakingPhotoOfTheDayConfiguration configuration = Game.Configurations.Baking.PhotoOfTheDay;

            BakeryRankingTier currentBakeryRankingTier = GetCurrentBakeryRankingTier();

            string cakeComplexity = cake.GetCakeComplexity();
            // The table needs a row for every tier, reaction and complexity combination. A missing
            // row gives null, and reading ComplexityValue below then throws.
            ReactionsQualityData likeReaction = configuration.ReactionsQualityData[currentBakeryRankingTier, SocialReactionType.Like, cakeComplexity];
            ReactionsQualityData wowReaction = configuration.ReactionsQualityData[currentBakeryRankingTier, SocialReactionType.Wow, cakeComplexity];
            ReactionsQualityData hahaReaction = configuration.ReactionsQualityData[currentBakeryRankingTier, SocialReactionType.Haha, cakeComplexity];
            ReactionsQualityData heartReaction = configuration.ReactionsQualityData[currentBakeryRankingTier, SocialReactionType.Heart, cakeComplexity];

            // ComplexityValue is a percentage, so 40 becomes 0.4.
            return new Dictionary<SocialReactionType, float>()
            {
                { SocialReactionType.Like, likeReaction.ComplexityValue / 100.0f },
                { SocialReactionType.Wow, wowReaction.ComplexityValue / 100.0f },
                { SocialReactionType.Haha, hahaReaction.ComplexityValue / 100.0f },
                { SocialReactionType.Heart, heartReaction.ComplexityValue / 100.0f }
            };
        }

        private BakeryRankingTier GetCurrentBakeryRankingTier()
        {
            return Game.Services.GetService<BakingService>().PlayerStats.CurrentTier;
        }
    }
}
