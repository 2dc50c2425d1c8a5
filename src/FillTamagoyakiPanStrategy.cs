/*
 * Pours one configured portion from an egg mixture container into a tamagoyaki pan. The container
 * must hold exactly one part with exactly one flavour, and that flavour's id must be 6116. The
 * portion is removed and either starts frying with new stats for product 6033 or is added as
 * liquid to a frying that is already running. The strategy initializes as finished in every case.
 */
using Sushi;
using System;
using System.Linq;
using System.Collections.Generic;

public class FillTamagoyakiPanStrategy : BaseContextStrategy
{
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Container container = srcData.GetComponent<Container>();
        TamagoyakiPan pan = destData.GetComponent<TamagoyakiPan>();

        if (HasProperMixture(container))
        {
            float mixtureQuantity = Game.Configurations.Sushi.Tamagoyaki.MixtureQuantityPerPour;
            if (ContainerHelpers.TryRemoveFluidFromContainer(container, mixtureQuantity))
            {	
                AddToPan(pan, mixtureQuantity);
            }
        }
        Initialize(true);
        return this;
    }

    /// <summary>
    /// Returns false for zero or several parts, or zero or several flavours, before the id is
    /// compared.
    /// </summary>
    static bool HasProperMixture(Container omeletteMixContainer)
    {
        List<ProductPartStats> containerStats = omeletteMixContainer.virtualProductPartStats;
        if (containerStats.Count != 1 || containerStats[0].takenFlavours.Count != 1)
        {
            return false;
        }

        return containerStats[0].takenFlavours.First().Key == 6116;
    }

    private ProductPartStats CreateTamagoyakiStats(float quantity)
    {
        ProductPartStats tamagoStats = Game.Configurations.Common.Products.GetProductByID(6033).stats.CloneToPartStats(6033, ProductType.Regular, quantity);
        // One thermal area is created and the first area is switched on before the stats reach
        // BeginProcess.
        tamagoStats.thermalGoodness.CreateArea(true);
        tamagoStats.thermalGoodness.Areas[0].active = true;

        return tamagoStats;
    }

    private void AddToPan(TamagoyakiPan tamagoyakiPan, float quantityToTake)
    {
        if(!tamagoyakiPan.FryingLogic.IsActive)
        {
            ProductPartStats productPartStats = CreateTamagoyakiStats(quantityToTake);
            tamagoyakiPan.FryingLogic.BeginProcess(productPartStats);
        }
        else if(tamagoyakiPan.FryingLogic.CanAddLiquid())
        {
            tamagoyakiPan.FryingLogic.AddLiquid(quantityToTake);
        }
    }
}
