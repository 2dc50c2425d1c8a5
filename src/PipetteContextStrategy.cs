/*
 * Moves fluid between a held pipette and whatever it was used on. It either draws one dose from a
 * container or from an infinite fluid source, or spills the pipette's contents. ExecuteContext
 * loads the tuning values and finds the pipette on the source and the possible targets on the
 * destination. StartTransfer then picks a transfer mode from whichever target component was found,
 * and shows the hover window. The TransferFluid coroutine runs that mode and waits
 * Context_FillDumpTime. CompleteStrategy then resets the pipette's dumpOnContainers flag,
 * completes the strategy and closes the current context.
 */
using System;
using System.Collections;
using System.Linq;
using CS.GUI;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Script to be attached to objects that should act like a pipette
/// </summary>
public class PipetteContextStrategy : BaseContextStrategy
{
    #region Private variables
    /// <summary>
    /// Pipette found on the source object; it receives drawn fluid or spills its contents.
    /// </summary>
    private Pipette heldPipette;

    /// <summary>
    /// Container on the destination, if any. StartTransfer checks it before the other two targets,
    /// and FillFromContainer sets it back to null when it finishes.
    /// </summary>
    private Container targetContainer;

    /// <summary>
    /// Product part on the destination. It is used only when there is no Container, and it always
    /// leads to a dump.
    /// </summary>
    private ProductPart targetProductPart;

    /// <summary>
    /// Infinite fluid source on the destination. It is checked last, and the pipette is filled from
    /// its virtual product transporter.
    /// </summary>
    private InfiniteFluidProduct targetFluidProduct;
    #endregion

    /// <summary>
    /// Seconds that TransferFluid waits after the transfer before it completes the strategy.
    /// </summary>
    public float Context_FillDumpTime { get; set; }

    /// <summary>
    /// Delay passed to MasterAudio for the dosage sound played on a dump.
    /// </summary>
    public float Context_DosageSoundDelay { get; set; }

    /// <summary>
    /// Delay passed to MasterAudio for the aspiration sound played when filling.
    /// </summary>
    public float Context_AspirationSoundDelay { get; set; }

    /// <summary>
    /// Sound name played when the pipette spills its contents.
    /// </summary>
    public string Context_DosageSound { get; set; }

    /// <summary>
    /// Sound name played when the pipette draws fluid.
    /// </summary>
    public string Context_AspirationSound { get; set; }

    /// <summary>
    /// Method to execute the instance
    /// </summary>
    /// <param name="srcData">ContextObjectData</param>
    /// <param name="destData">ContextObjectData</param>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        // StartTransfer checks the SrcData and DestData properties rather than these arguments, so
        // this base call runs first.
        base.ExecuteContext(srcData, destData, strategy, callback);
        // Load external properties and set references
        Initialize(false);
        // Tuning values and component references must be loaded here, because StartTransfer reads
        // them in the same call to choose the transfer mode.
        SetReferences(srcData, destData, strategy);

        StartTransfer(destData, strategy, callback);

        return this;
    }

    /// <summary>
    /// Set the references from passed data
    /// </summary>
    /// <param name="srcData">Src data object</param>
    /// <param name="destData">Dest data object</param>
    private void SetReferences(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy)
    {
        // Set private references to null
        targetProductPart = null;
        heldPipette       = null;
        targetContainer   = null;

        // Set properties according to ProferyData
        Context_FillDumpTime        = GetFloatPropertyValue(strategy,  "Context_FillDumpTime");
        // Each value is looked up by this exact key in the strategy's property data.
        Context_AspirationSound     = GetStringPropertyValue(strategy, "Context_AspirationSound");
        Context_DosageSound         = GetStringPropertyValue(strategy, "Context_DosageSound");
        Context_DosageSoundDelay    = GetFloatPropertyValue(strategy,  "Context_DosageSoundDelay");
        Context_AspirationSoundDelay= GetFloatPropertyValue(strategy,  "Context_AspirationSoundDelay");

        // Get Pipette component
        heldPipette = srcData.GetComponent<Pipette>();

        // Reference finding
        targetContainer    = destData.GetComponent<Container>();
        // All three lookups run, and more than one may succeed. The order of checks in
        // StartTransfer decides which target is used: container, then product part, then infinite
        // fluid.
        targetFluidProduct = destData.GetComponent<InfiniteFluidProduct>();
        targetProductPart  = destData.GetComponent<ProductPart>();
    }

    /// <summary>
    /// Starts fluid transfering based on type of source and destination
    /// </summary>
    /// <param name="destData"></param>
    /// <param name="strategy"></param>
    /// <param name="callback"></param>
    private void StartTransfer(ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        // The mode stays None if the source is not a pipette, the destination is missing, or no
        // target component was found. TransferFluid then only waits and completes.
        TransferOptions transferOption = TransferOptions.None;

        if (SrcData != null && (SrcData.Type == ContextObjectsTypes.Pipette) && DestData != null)
        {
            // Attact to a container
            if (targetContainer != null)
            {
                GUIKitchen.Me.hoverWindow.Show(targetContainer);

                // The flag chooses between spilling into the container and drawing from it.
                // CompleteStrategy resets it to false afterwards, so a true value applies to a
                // single use.
                transferOption = heldPipette.dumpOnContainers
                    ? TransferOptions.Dump
                    : TransferOptions.FillFromContainer;
            }
            // Attact to a product part, old skewer
            else if (targetProductPart != null)
            {
                GUIKitchen.Me.hoverWindow.Show(targetProductPart);
                // A product part only ever receives a dump; there is no fill path from it.
                transferOption = TransferOptions.Dump;
            }
            // Attact to object with infinite fluid product
            else if (targetFluidProduct != null)
            {
                GUIKitchen.Me.hoverWindow.Show(targetFluidProduct);
                transferOption = TransferOptions.FillFromInfiniteFluid;
            }
            // The pipette's info is added under whatever the hover window currently displays. This
            // runs after every branch, including when no target matched.
            GUIKitchen.Me.hoverWindow.ShowAdditive(heldPipette, GUIKitchen.Me.hoverWindow.CurrentDisplayed.transform);
        }

        // TransferFluid invokes this callback once the transfer and wait finish, and it
        // completes the strategy.
        StartCoroutine(TransferFluid(transferOption, strategy, () =>
        {
            // Runs only after the transfer and the Context_FillDumpTime wait, so the context
            // closes after the full sequence.
            CompleteStrategy(strategy, callback);
        }));
    }

    /// <summary>
    /// OnDisable the current instance
    /// </summary>
    private void OnDisable()
    {
        // Clears the controller's current movable whenever this component is disabled.
        ContextStrategyController.Me.CurrentMovable = null;
    }

    /// <summary>
    /// Completes the current strategy
    /// </summary>
    /// <param name="strategy"></param>
    /// <param name="callback"></param>
    private void CompleteStrategy(ContextStrategies strategy, Action callback)
    {
        // Reset, so that later uses of the same pipette on a container fill by default unless the
        // flag is set again.
        heldPipette.dumpOnContainers = false;

        // The strategy is completed before the context is closed, and the close receives the
        // caller's callback.
        strategy.Complete();
        ContextStrategyController.Me.CloseCurrentContext(callback);
    }

    /// <summary>
    /// Method to transfer the fluids within the scene's game objects
    /// </summary>
    private IEnumerator TransferFluid(TransferOptions transferOption, ContextStrategies strategy, Action callback)
    {
        switch (transferOption)
        {
            case TransferOptions.Dump:
                // Sphere transport is switched on before spilling; the skewer strategy sets the
                // same flag to false.
                heldPipette.LeakController.Transporter.ShouldSpheresTransportProduct = true;
                Dump();
                break;
            case TransferOptions.FillFromContainer:
                // Fill modes run as nested coroutines, so the fill finishes before the wait
                // starts. A dump is synchronous.
                yield return FillFromContainer();
                break;
            case TransferOptions.FillFromInfiniteFluid:
                yield return FillFromInfiniteFluidProduct();
                break;
        }

        // The wait runs for every mode, including None.
        yield return new WaitForSeconds(Context_FillDumpTime);

        if (callback != null) callback();
    }

    private IEnumerator FillFromInfiniteFluidProduct()
    {
        // Takes the first product key of the source's virtual transporter; on an empty dictionary
        // FirstOrDefault yields null.
        ProductPartStats productStats = targetFluidProduct.virtualProductTransporter.currentProducts.Keys.FirstOrDefault();
        float quantityInPipette;

        // Builds the fluid to draw from by combining that product with the mixture template from
        // ProductsManager.
        ProductPartStats baseProductStats = ProductPartStats.PrepareFluid(
            new System.Collections.Generic.List<ProductPartStats> { productStats },
            LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductStatsTemplate(Constants.Me.fluidInfos.MixtureID),
            out quantityInPipette,
            GameLogicMode.Normal);

        // With no prepared fluid the coroutine ends without sound or transfer; TransferFluid still
        // waits and completes.
        if (baseProductStats == null) yield break;

        // The dose is capped at what is available. Example: SingleUseVolume 5 with 3 available
        // transfers 3 at ratio 1; with 20 available it transfers 5 at ratio 0.25.
        float quantityToTransfer = heldPipette.SingleUseVolume;
        if (baseProductStats.quantity < quantityToTransfer) quantityToTransfer = baseProductStats.quantity;
        float quantityRatio = quantityToTransfer / baseProductStats.quantity;
        // stats is the portion handed to the pipette, and its takenFlavours are subtracted from
        // the base entry next.
        ProductPartStats stats = baseProductStats.Clone(quantityRatio);

        // The keys are copied into a new list before the loop writes values back into the same
        // dictionary, so the loop does not enumerate the dictionary it changes.
        foreach (int tp in new System.Collections.Generic.List<int>(baseProductStats.takenFlavours.Keys))
        {
            baseProductStats.takenFlavours[tp] -= stats.takenFlavours[tp];
        }

        MasterAudio.PlaySound3DAtVector3(Context_AspirationSound, heldPipette.transform.position, 1f, null, Context_AspirationSoundDelay, null, null);
        // The fluid temperature comes from the prepared stats, not from the source object.
        heldPipette.AddFluidToContainer(stats, quantityToTransfer, baseProductStats.temperature);
        baseProductStats.quantity -= quantityToTransfer;

        // Reports the drawn amount to the infinite source's transporter.
        targetFluidProduct.virtualProductTransporter.OnQuantityLoss(quantityToTransfer);
    }

    private IEnumerator FillFromContainer()
    {
        yield return null; // wait for next frame
        // A container with no fluid ends the fill; TransferFluid still waits and completes.
        ProductPartStats baseProductStats = targetContainer.GetFluid();
        if (baseProductStats == null) yield break;

        // Same cap and ratio as the infinite-fluid fill. Example: a dose of 5 from 12 gives ratio
        // 5/12.
        float quantityToTransfer = heldPipette.SingleUseVolume;
        if (baseProductStats.quantity < quantityToTransfer) quantityToTransfer = baseProductStats.quantity;
        float quantityRatio = quantityToTransfer / baseProductStats.quantity;
        ProductPartStats stats = baseProductStats.Clone(quantityRatio);

        foreach (int tp in new System.Collections.Generic.List<int>(baseProductStats.takenFlavours.Keys))
        {
            baseProductStats.takenFlavours[tp] -= stats.takenFlavours[tp];
        }

        MasterAudio.PlaySound3DAtVector3(Context_AspirationSound, heldPipette.transform.position, 1f, null, Context_AspirationSoundDelay, null, null);
        // The temperature here comes from the container rather than from the fluid stats.
        heldPipette.AddFluidToContainer(stats, quantityToTransfer, targetContainer.FluidsTemperature);
        baseProductStats.quantity -= quantityToTransfer;

        // Less than 1 unit left clears the container's fluid entirely. Example: 5.5 minus a dose
        // of 5 leaves 0.5, so the container is cleared.
        if (baseProductStats.quantity < 1)
        {
            targetContainer.ClearContaierFromFluid();
        }
        // Lowers the visible water level by the amount drawn; this also runs after the container
        // was cleared.
        targetContainer.water.ChangeHeight(-quantityToTransfer, true);

        // Cleared after the fill; SetReferences assigns it again on the next execution.
        targetContainer = null;
    }

    /// <summary>
    /// Dumps the pipette on any skewer product or basically anywhere in the space
    /// </summary>
    /// <param name="productPart"></param>
    private void Dump(ProductPart productPart = null)
    {
        // The dosage sound is queued first, then SpillLiquid empties the pipette; the keys of its
        // result are the products that were spilled.
        MasterAudio.PlaySound3DAtVector3(Context_DosageSound, heldPipette.transform.position, 1f, null, Context_DosageSoundDelay, null, null);
        var dumpedProducts = heldPipette.SpillLiquid().Keys.ToList();
        if (productPart != null)
        {
            productPart.ReportLooseProductAdded(dumpedProducts, null);
        }
    }
    #region Private types
    /// <summary>
    /// Transfer mode chosen in StartTransfer and consumed by the switch in TransferFluid.
    /// </summary>
    private enum TransferOptions
    {
        None = 0,
        FillFromContainer   = 1,
        FillFromInfiniteFluid = 2,
        Dump  = 3
    }
    #endregion
}
