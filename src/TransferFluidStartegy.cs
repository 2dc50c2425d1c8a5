/*
 * Moves fluid between a held Container (source) and a target Container (destination). After
 * Context_FillDumpTime seconds, a coroutine either dumps all of the held container's fluid into
 * the target or fills the held container from the target. Which one runs depends only on whether
 * the held container has any fluid. When the coroutine finishes, the strategy completes and the
 * context closes with the callback.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TransferFluidStartegy : BaseContextStrategy
{
    public float Context_FillDumpTime { get; set; }

    /// <summary>
    /// Both containers are reassigned in SetReferences on every execution.
    /// </summary>
    Container holdedContainer;
    Container targetContainer;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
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

        holdedContainer = srcData.GetComponent<Container>();
        targetContainer = destData.GetComponent<Container>();
    }

    private void StartTransfer(ContextObjectData destData, ContextStrategies strategy, System.Action callback)
    {
        // A held container with any fluid always dumps, and an empty one fills; there is no
        // partial top-up.
        TransferOptions selectedTransferOption = holdedContainer.IsAnyFluid ? TransferOptions.Dump : TransferOptions.Fill;

        // The callback is wrapped so that it reaches CloseCurrentContext only after the transfer
        // coroutine ends.
        StartCoroutine(TransferFluid(selectedTransferOption, holdedContainer, targetContainer, strategy, () => CompleteStrategy(strategy, callback)));
    }

    private void CompleteStrategy(ContextStrategies strategy, System.Action callback)
    {
        Strategy.Complete();
        LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext(callback);
    }

    private IEnumerator TransferFluid(TransferOptions transferOption, Container holdenContainer, Container targetContainer, ContextStrategies strategy, System.Action callback)
    {
        yield return new WaitForSeconds(Context_FillDumpTime);

        switch (transferOption)
        {
            case TransferOptions.Fill:
                yield return Fill(holdenContainer, targetContainer);
                break;
            case TransferOptions.Dump:
                yield return Dump(holdenContainer, targetContainer);
                break;
        }

        // This runs even when Fill or Dump stopped early because there was no fluid, so the
        // context still closes.
        callback?.Invoke();
    }

    private IEnumerator Fill(Container ladleContainer, Container targetContainer)
    {
        // Waits one frame before reading the fluid.
        yield return null;

        ProductPartStats fluidStats = targetContainer.GetFluid();

        if (fluidStats == null)
        {
            yield break;
        }

        // The amount is the smaller of the ladle's maximum volume and the fluid available. For
        // example, max 200 with 150 available moves 150 (ratio 1), and max 200 with 500 available
        // moves 200 (ratio 0.4).
        float transferAmount = ladleContainer.FluidsMaxVolume;

        if (fluidStats.quantity < transferAmount)
        {
            transferAmount = fluidStats.quantity;
        }

        float quantityRatio = transferAmount / fluidStats.quantity;
        ProductPartStats cloneStats = fluidStats.Clone(quantityRatio);

        // Iterates over a copy of the keys because the loop writes into the same dictionary.
        // Subtracting the clone's flavours keeps the total flavour amounts split between the two
        // containers.
        foreach (int flavor in new List<int>(fluidStats.takenFlavours.Keys))
        {
            fluidStats.takenFlavours[flavor] -= cloneStats.takenFlavours[flavor];
        }

        ladleContainer.AddFluidToContainer(cloneStats, transferAmount, targetContainer.FluidsTemperature);

        fluidStats.quantity -= transferAmount;
        // Any remainder under 1 unit, such as 0.6, clears the target's fluid entirely.
        if (fluidStats.quantity < 1f)
        {
            targetContainer.ClearContaierFromFluid();
        }

        // The target's water surface is lowered by the amount moved.
        targetContainer.water.ChangeHeight(-transferAmount, true);
    }

    private IEnumerator Dump(Container ladleContainer, Container targetContainer)
    {
        yield return null;

        ProductPartStats fluidStats = ladleContainer.GetFluid();

        if (fluidStats == null)
        {
            yield break;
        }

        // All of the ladle's fluid goes into the target at the ladle's temperature, and then the
        // ladle is emptied.
        targetContainer.AddFluidToContainer(fluidStats, fluidStats.quantity, ladleContainer.FluidsTemperature);

        ladleContainer.ClearContaierFromFluid();
    }

    private enum TransferOptions
    {
        Fill,
        Dump
    }
}
