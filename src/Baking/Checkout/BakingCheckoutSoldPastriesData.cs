/*
 * Per-client record of a checkout sale: social reaction tallies, hashtags, portions, income, score
 * and whether the pastries were bought, held as settable properties with defaults and no logic.
 */
using System.Collections.Generic;

namespace Baking.Checkout
{
    public class BakingCheckoutSoldPastriesData
    {
        public Dictionary<SocialReactionType, int> SocialQualityReactions { get; set; } = new();
        public Dictionary<SocialReactionType, int> SocialDecorationReactions { get; set; } = new();
        /// <summary>
        /// Defaults to Any, the value used when no type requirement applies.
        /// </summary>
        public BakingClient.IdentifyCakeTypesByClient CakeType { get; set; } = BakingClient.IdentifyCakeTypesByClient.Any;
        public List<string> Hashtags { get; set; } = new();
        public int ClientId { get; set; }
        public int Portions { get; set; }
        public bool PastriesWasBought { get; set; }
        public float Income { get; set; }
        public bool IsSocialDecorationScoreCalculated { get; set; }
        public float Score { get; set; }
    }
}
