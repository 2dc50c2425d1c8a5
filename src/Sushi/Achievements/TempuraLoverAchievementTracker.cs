/*
 * Counts served dishes that contain tempura toward the tempura lover counter. Order results and
 * regular-dish results go through the same check, and each dish adds at most one no matter how
 * much tempura it holds. The check walks the dish's evaluated elements and looks only at maki. It
 * asks whether any product attached to a maki has tempura data flagged as present.
 */
using BC.GamingPlatforms;
using Sushi.DishEvaluation;

namespace Sushi.Achievements
{
    public class TempuraLoverAchievementTracker : ISushiAchievementTracker
    {
        private const string TEMPURA_LOVER_ACHIEVEMENT_COUNTER = "DLC_SUSHI_TEMPURA_LOVER_COUNTER";

        public void Init()
        {
            Game.CurrentSushiGameService.DishServe.OrderDishServed += DishServeOnOrderDishServed;
            Game.CurrentSushiGameService.DishServe.RegularDishServed += DishServeOnRegularDishServed;
        }

        public void Deinit()
        {
            Game.CurrentSushiGameService.DishServe.OrderDishServed -= DishServeOnOrderDishServed;
            Game.CurrentSushiGameService.DishServe.RegularDishServed -= DishServeOnRegularDishServed;
        }

        private void DishServeOnOrderDishServed(OrderDishServeResult result)
        {
            if (ContainsProductWithTempura(result.DishEvaluationData))
            {
                GamingPlatformManager.StatsAchievements.IncrementStatForAchievements(TEMPURA_LOVER_ACHIEVEMENT_COUNTER, 1);
            }
        }

        private void DishServeOnRegularDishServed(RegularDishServeResult result)
        {
            if (ContainsProductWithTempura(result.DishEvaluationData))
            {
                GamingPlatformManager.StatsAchievements.IncrementStatForAchievements(TEMPURA_LOVER_ACHIEVEMENT_COUNTER, 1);
            }
        }

        private bool ContainsProductWithTempura(DishEvaluationData dishEvaluationData)
        {
            foreach (DishElementEvaluationData dishElementEvaluationData in dishEvaluationData.ElementEvaluationDataCollection)
            {
                // Elements of other kinds are skipped, so tempura on a non-maki element does not
                // count.
                if (dishElementEvaluationData.DishElement is DishMaki dishMaki)
                {
                    if (HasAttachedProductWithTempura(dishMaki))
                    {
                        // Returning on the first match keeps the increment at one even when
                        // several maki carry tempura.
                        return true;
                    }
                }
            }

            return false;
        }

        private bool HasAttachedProductWithTempura(DishMaki dishMaki)
        {
            foreach (SushiProductData sushiProductData in dishMaki.AttachedProducts)
            {
                // Tempura data may be absent, and null is treated as no tempura.
                if (sushiProductData.TempuraData != null && sushiProductData.TempuraData.hasTempura)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
