/*
 * Rolls the omelette in a tamagoyaki pan with a spatula. The pan's frying logic rolls, and when
 * the roll reports done, a product 6033 is spawned carrying the pan's quantity and heat data. The
 * spatula animation plays for the current roll and completes the strategy. A flag set in callbacks
 * makes Update close the context on a following frame.
 */
using Sushi;
using System;
using LanleTix;

public class RollTamagoyakiStrategy : BaseContextStrategy
{
    private bool shouldFinish;
    
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        shouldFinish = false;
        SushiSpatulaAnimator spatulaAnimator = srcData.GetComponent<SushiSpatulaAnimator>();
        TamagoyakiPan tamagoyakiPan = destData.GetComponent<TamagoyakiPan>();

        // Without a spatula, a pan or a possible roll, the strategy finishes at once and closes on
        // the next Update.
        if(spatulaAnimator == null || tamagoyakiPan == null || !tamagoyakiPan.CanRoll())
        {
            Initialize(true);
            shouldFinish = true;
            return this;
        }

        tamagoyakiPan.FryingLogic.Roll(isDone =>
        {
            if(isDone)
            {
                CreateProductPart(tamagoyakiPan);
            }
        });
        
        // The animation index is CurrentRollIndex minus 1, read after Roll was called. An index of
        // 1 plays animation 0.
        spatulaAnimator.RollOmelette(tamagoyakiPan.FryingLogic.CurrentRollIndex - 1, () =>
        {
            Strategy.Complete();
            shouldFinish = true;
        });
        
        Initialize(false);
        return this;
    }

    protected override void Update()
    {
        base.Update();
        if (shouldFinish)
        {
            Singleton<ContextStrategyController>.Me.CloseCurrentContext();
        }
    }

    private void CreateProductPart(TamagoyakiPan tamagoyakiPan)
    {
        // The handler unsubscribes on the first ProductPart created. It then hides that part once
        // its stats are set with id 6033. The spawn callback later re-enables the renderer after
        // copying quantity and heat data.
        Action<ProductPart> onCreated = null;
        onCreated = productPart =>
        {
            ProductPart.Created -= onCreated;

            ProductPart.ProductPartStatsSetHandler onStatsSet = null;
            onStatsSet = (affectedProductPart, newlySetStats) =>
            {
                productPart.StatsSet -= onStatsSet;
                if (newlySetStats.productID == 6033)
                {
                    affectedProductPart.myRenderer.enabled = false;
                }
            };
            productPart.StatsSet += onStatsSet;
        };
        ProductPart.Created += onCreated;

        SpawnPointThatSpawnsProductPart.RequestSpawn(6033, tamagoyakiPan.OmeletteSpawnPoint.transform, productPart =>
        {
            if (productPart != null)
            {
                float tamagoyakiQuantity = tamagoyakiPan.FryingLogic.ProductPartStats.quantity;
                ProductPartStats spawnedPartStats = productPart.stats;
                ProductPartStats tamagoyakiStats = tamagoyakiPan.FryingLogic.ProductPartStats;
                spawnedPartStats.quantity = tamagoyakiQuantity;
                
                tamagoyakiStats.CopyThermalData(spawnedPartStats);
                spawnedPartStats.temperature = tamagoyakiStats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying);
                productPart.TriggerBlendTextures();
                productPart.myRenderer.enabled = true;
            }

            // EndProcess runs whether or not a part was spawned.
            tamagoyakiPan.FryingLogic.EndProcess();
        });
    }
}
