/*
 * Transfers loose products or fluid between a MeasuringCup (source) and a Container or
 * LooseProductsDispenser (destination). StartTransfer picks Fill or Dump and, when a target and
 * cup exist, runs Transfer after Context_FillDumpTime seconds. A fill takes the product selected
 * in the kitchen hover window from a container, whether as loose parts or as fluid, or takes it
 * from a dispenser one instance per second. A dump empties the cup into a container. Every path
 * ends in CompleteStrategy, which schedules the cup's idle animation and closes the context.
 * OnComplete then shuts the dispenser visuals that a dispenser fill opened.
 */
using UnityEngine;
using CS.GUI;
using System.Collections;
using System.Collections.Generic;
using System;
using Baking;
using System.Linq;

public class TransferLooseProductStartegy : BaseContextStrategy
{
    public float Context_FillDumpTime { get; set; }
    public float Context_PlayIdleAnimationDelay { get; set; }

    private MeasuringCup measuringCup;
    private Container container;
    private LooseProductsDispenser dispenser;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Initialize(false);
        SetReferences(srcData, destData, strategy);
        StartTransfer(destData, strategy, callback);

        return this;
    }

    private void SetReferences(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy)
    {
        Context_FillDumpTime = GetFloatPropertyValue(strategy, "Context_FillDumpTime");
        Context_PlayIdleAnimationDelay = GetFloatPropertyValue(strategy, "Context_PlayIdleAnimationDelay");

        measuringCup = srcData.GetComponent<MeasuringCup>();
        container = destData.GetComponent<Container>();
        dispenser = destData.GetComponent<LooseProductsDispenser>();
    }

    private void StartTransfer(ContextObjectData destData, ContextStrategies strategy, System.Action callback)
    {
        // The cup dumps when it holds something. A dispenser of the same product forces a fill, so
        // a cup holding product 5 at a product-5 dispenser tops up.
        TransferOptions selectedTransferOption = measuringCup.TransferSomething ? TransferOptions.Dump : TransferOptions.Fill;

        if (dispenser != null && dispenser.LooseProductID == measuringCup.LooseProductID)
        {
            selectedTransferOption = TransferOptions.Fill;
        }

        // Without a container or dispenser, or without a cup, the strategy completes at once with
        // no delay.
        if (container != null || dispenser != null)
        {
            if (measuringCup != null)
            {
                StartCoroutine(Transfer(selectedTransferOption, strategy, callback));
                return;
            }
        }

        CompleteStrategy(strategy, callback);
    }

    protected override void OnComplete()
    {
        base.OnComplete();

        if (dispenser != null)
        {
            dispenser.DispenserVisuals?.PlayCloseOutput();
            dispenser.DispenserVisuals?.StopDispenseParticles();
        }
    }

    private void CompleteStrategy(ContextStrategies strategy, System.Action callback)
    {
        // The idle animation runs Context_PlayIdleAnimationDelay seconds later, and completion
        // does not wait for it.
        Game.Coroutines.StartWaitForSeconds(() =>
        {
            measuringCup.PlayIdleAnimation();
        }, Context_PlayIdleAnimationDelay);

        Strategy.Complete();
        LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext(callback);
    }

    private IEnumerator Transfer(TransferOptions transferOption, ContextStrategies strategy, System.Action callback)
    {
        yield return new WaitForSeconds(Context_FillDumpTime);

        switch (transferOption)
        {
            case TransferOptions.Fill:
                if (container != null)
                {
                    // The product to take is the one selected in the hover window's baking
                    // container panel.
                    ProductPart part = container.Parts.FirstOrDefault(
                        p => p.stats.productID == GUIKitchen.Me.hoverWindow.BakingContainerHover.SelectedLooseProductId);
                    if (part == null)
                    {
                        // With no matching part, the cup is filled with fluid only when the
                        // container's fluid state equals the selected id; otherwise nothing is
                        // taken.
                        if (container.IsAnyFluid &&
                            container.GetContainerFluidState() == GUIKitchen.Me.hoverWindow.BakingContainerHover
                                .SelectedLooseProductId)
                        {
                            yield return StartCoroutine(FillFluidFromContainer(measuringCup, container));
                        }
                    }
                    else
                    {
                        // A matching part that is not a loose product is left alone.
                        if (part.stats.type == ProductType.LooseProduct)
                        {
                            yield return StartCoroutine(FillLoosePorductFromContainer());
                        }
                    }
                }
                else if (dispenser != null)
                {
                    // The dispenser output is opened here and closed again in OnComplete.
                    dispenser.DispenserVisuals?.PlayOpenOutput();
                    dispenser.DispenserVisuals?.PlayDispenseParticles(true);
                    yield return StartCoroutine(FillFromDispenser());
                }

                break;
            case TransferOptions.Dump:
                if (container != null)
                {
                    if (measuringCup.IsAnyFluid)
                    {
                        yield return DumpFluid(measuringCup, container);
                    }
                    else
                    {
                        yield return DumpLooseProduct();
                    }
                }

                // A dump onto a dispenser does nothing, so the strategy just completes after the
                // delay.
                break;
        }

        CompleteStrategy(strategy, callback);
    }

    private IEnumerator FillFluidFromContainer(IFluidContainer ladleContainer, IFluidContainer targetContainer)
    {
        ProductPartStats fluidStats = targetContainer.GetFluid();
        if (fluidStats == null)
        {
            yield break;
        }

        float transferAmount = ladleContainer.FluidsMaxVolume;
        if (fluidStats.quantity < transferAmount)
        {
            transferAmount = fluidStats.quantity;
        }

        // This works like the container-to-ladle fill: amount = min(cup max volume, available),
        // and the clone is scaled by the ratio. This version also copies the colour data into the
        // clone.
        float quantityRatio = transferAmount / fluidStats.quantity;
        ProductPartStats cloneStats = fluidStats.Clone(quantityRatio);
        cloneStats.fluidsColorData = new FluidColorData(fluidStats.fluidsColorData);
        foreach (int flavor in new List<int>(fluidStats.takenFlavours.Keys))
        {
            fluidStats.takenFlavours[flavor] -= cloneStats.takenFlavours[flavor];
        }

        ladleContainer.AddFluidToContainer(cloneStats, transferAmount, targetContainer.FluidsTemperature);

        fluidStats.quantity -= transferAmount;
        if (fluidStats.quantity < 1f)
        {
            targetContainer.ClearContaierFromFluid();
        }

        targetContainer.WaterSurface.ChangeHeight(-transferAmount, true);
    }

    private IEnumerator FillLoosePorductFromContainer()
    {
        ProductPart part = container.Parts.FirstOrDefault(p => p.stats.productID ==
            GUIKitchen.Me.hoverWindow.BakingContainerHover.SelectedLooseProductId);

        if (part != null)
        {
            int id = part.stats.productID;
            float singleQuantity = part.Quantity;
            // The count is the floor of the cup's remaining capacity over one part's quantity. For
            // example, 250 g remaining with 40 g parts gives 6.
            int remaining = Mathf.FloorToInt(measuringCup.ToolRemainingGramsCapacity / singleQuantity);

            List<ProductPart> ppList = container.Parts.Where(p => p.stats.productID == id).ToList();

            yield return StartCoroutine(measuringCup.PlayFillAnimation());

            // The loop takes one part per step and waits 0.1 s each time, even after the list runs
            // out. With 6 steps and 4 parts, 4 parts move and then 2 more waits follow.
            for (int i = 0; i < remaining; i++)
            {
                if (ppList.Count > i)
                {
                    ProductPart pp = ppList[i];

                    float totalQuantity = default;

                    // A part is unregistered and destroyed only when the cup accepts it.
                    if (measuringCup.AddLooseProduct(id, singleQuantity, 0.1f, out totalQuantity))
                    {
                        container.UnregisterPart(pp);
                        UnityEngine.Object.Destroy(pp.gameObject);
                    }
                }

                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    private IEnumerator FillFromDispenser()
    {
        int id = dispenser.LooseProductID;
        // An id of -1 means the dispenser has no product; only data marked TrueLooseProduct is
        // dispensed.
        if (id != -1)
        {
            LooseProductDispenserData plpdd = Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(id);
            if (plpdd != null && plpdd.TrueLooseProduct)
            {
                float singleQuantity = plpdd.GetQuantityPerInstance();
                int remaining = Mathf.FloorToInt(measuringCup.ToolRemainingGramsCapacity / singleQuantity);

                for (int i = 0; i < remaining; i++)
                {
                    // Each instance arrives after a 1 second wait and is reported to the pouring
                    // GUI.
                    yield return new WaitForSeconds(1f);

                    measuringCup.AddLooseProduct(id, singleQuantity, 1f, out float totalQuantity);
                    GUIKitchen.Me.pouring.ReportPouring(measuringCup, dispenser.LooseProductID);
                }
            }
        }
    }

    private IEnumerator DumpLooseProduct()
    {
        // The drop animation finishes before the loose product is removed.
        yield return StartCoroutine(measuringCup.PlayDropAnimation());
        yield return StartCoroutine(measuringCup.RemoveLooseProduct(0.1f));
    }

    private IEnumerator DumpFluid(IFluidContainer ladleContainer, IFluidContainer targetContainer)
    {
        yield return null;

        ProductPartStats fluidStats = ladleContainer.GetFluid();

        if (fluidStats == null)
        {
            yield break;
        }

        // While the game is in the Baking state, a butter mixture poured into a baking form is
        // added to its dough slot as ingredients instead of as fluid.
        if (targetContainer is ContainerBakingForm bakingform && LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Baking))
        {
            if (fluidStats.MixtureIsButter())
            {
                bakingform.DoughSlot.AddIngredients(fluidStats.GetFluidIngredients(fluidStats.quantity));
            }
            else
            {
                targetContainer.AddFluidToContainer(fluidStats, fluidStats.quantity, ladleContainer.FluidsTemperature);
            }
        }
        else
        {
            targetContainer.AddFluidToContainer(fluidStats, fluidStats.quantity, ladleContainer.FluidsTemperature);
        }

        // Once fluid was found, the cup is emptied on every branch.
        ladleContainer.ClearContaierFromFluid();
    }

    private enum TransferOptions
    {
        Fill,
        Dump
    }
}
