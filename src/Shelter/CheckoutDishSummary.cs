/*
 * Works out the money result of one checked-out dish from its score and its checkout choices,
 * which may hold a special order or a quest requirement. Every figure is computed again on each
 * read. Only DidUseFavouriteIngredient and FactionMoodProfitBonus are set from outside, so set
 * them before reading TotalProfit.
 */
namespace Shelter
{
    public class CheckoutDishSummary
    {
        public ShelterCheckoutDishScore DishScore { get; }
        public ShelterCheckoutChoices Choices { get; }
        public FactionOrder SpecialOrder => Choices.SpecialOrder;
        /// <summary>
        /// With no special order the dish is neither completed nor failed, so both flags are false.
        /// </summary>
        public bool DidCompleteOrder => SpecialOrder != null && ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(SpecialOrder, DishScore);
        public bool DidFailOrder => SpecialOrder != null && !DidCompleteOrder;
        public bool DidUseFavouriteIngredient { get; set; }
        /// <summary>
        /// A failed special order replaces the whole sum with CashPenalty. When the order is met,
        /// SpecialOrderProfit adds CashReward to the other parts.
        /// </summary>
        public float TotalProfit => DidFailOrder 
            ? SpecialOrder.CashPenalty 
            : BaseRecipeProfit + SpecialOrderProfit + FavouriteIngredientProfit + FactionMoodProfitBonus;

        public float BaseRecipeProfit
        {
            get
            {
                // The profit gate uses the raw DishScore.Stars, while the tip below uses the
                // adjusted Stars.
                if (DishScore.Stars < Game.Configurations.Shelter.Common.CheckoutData.MinimumStarsForProfit)
                {
                    return 0f;
                }

                return this.Recipe.Profit
                       + Game.Configurations.Common.Prices.GetPrice(DishScore.ContainerId, AssetBundleType.CONTAINERS)
                       + ShelterCheckoutService.GetStarsTip(this.Stars);
            }
        }
        /// <summary>
        /// TotalProfit never reaches the penalty branch here, because it returns the penalty itself
        /// first.
        /// </summary>
        public float SpecialOrderProfit => SpecialOrder == null 
            ? 0f 
            : !DidCompleteOrder ? SpecialOrder.CashPenalty : SpecialOrder.CashReward;
        /// <summary>
        /// The bonus scales the base profit. For example, a base of 100 with a coefficient of 0.5
        /// adds 50; it is 0 when the base is 0.
        /// </summary>
        public float FavouriteIngredientProfit => !DidUseFavouriteIngredient ? 0f : BaseRecipeProfit * Game.Configurations.Shelter.Common.CheckoutData.FavouriteProductBonusCoefficient;
        public float FactionMoodProfitBonus { get; set; }
        public Container CheckoutContainer { get; }
        public float BadRadiationPenalty
        {
            get
            {
                if (DishScore.IsRecipeRadiationCorrect)
                {
                    return 0f;
                }
                // When radiation is wrong, the penalty is one star's tip, but only if the adjusted
                // stars reach NonRewardingStars.
                return this.Stars >= Game.Configurations.Shelter.Common.CheckoutData.NonRewardingStars 
                    ? Game.Configurations.Shelter.Common.CheckoutData.TipPerDishQualityStar
                    : 0f;
            }
        }
        public int Radiation => DishScore.Radiation;
        public Recipe Recipe => DishScore.Recipe;
        /// <summary>
        /// The stars are fetched from the service on every read. The quest requirement is passed
        /// only when it is a DishRequirement; otherwise the cast gives null.
        /// </summary>
        public int Stars => Game.CurrentShelterGameService.CheckoutService.GetAdjustedDishStars(this.DishScore, (Choices.QuestRequirement as Requirements.DishRequirement));
        
        public CheckoutDishSummary(ShelterCheckoutDishScore dishScore, ShelterCheckoutChoices choices, Container container)
        {
            this.DishScore = dishScore;
            this.Choices = choices;
            this.CheckoutContainer = container;
        }
    }
}
