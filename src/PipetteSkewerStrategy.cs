/*
 * Lets the player pour a held pipette onto the products attached to a skewer, one dose at a time.
 * ExecuteContext loads the tuning values and finds the skewer and the pipette. StartTransfer
 * completes at once if the skewer holds nothing. Otherwise it makes the pipette the current
 * movable and starts two coroutines: one glides the pipette over the first product, the other runs
 * the pour loop. Each round of the loop waits in SelectDesiredProduct for input that changes the
 * product or dose size, and for a left click. It then spills into the chosen product, waits
 * Context_FillDumpTime, and starts a new round while fluid remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Script to be attached to objects that should act like a pipette
/// </summary>
public class PipetteSkewerStrategy : BaseContextStrategy
{
    #region Private variables
    /// <summary>
    /// Skewer on the destination; its AttachedProducts list is the set of pour targets.
    /// </summary>
    private Skewer skewer;

    /// <summary>
    /// Pipette on the source. It is moved over the products, and it spills on each pour.
    /// </summary>
    private Pipette heldPipette;

    /// <summary>
    /// Product that the next dose goes to. StartTransfer sets it to the first product, and
    /// SelectDesiredProduct changes it.
    /// </summary>
    private ProductPart targetProductPart;

    /// <summary>
    /// Latest DOTween move. Each MovePipetteOverProduct call overwrites it, and OnDisable kills it.
    /// </summary>
    private Tweener tweener;
    #endregion

    /// <summary>
    /// Seconds to wait after each dose before checking whether the pipette still holds fluid.
    /// </summary>
    public float Context_FillDumpTime { get; set; }

    /// <summary>
    /// Duration given to DOMove when the pipette glides over a product.
    /// </summary>
    public float Context_MovePipetteOverProductTime { get; set; }

    public float Context_DosageSoundDelay { get; set; }

    public float Context_AspirationSoundDelay { get; set; }

    public string Context_DosageSound { get; set; }

    public string Context_AspirationSound { get; set; }

    /// <summary>
    /// Method to execute the instance
    /// </summary>
    /// <param name="srcData">ContextObjectData</param>
    /// <param name="destData">ContextObjectData</param>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        // Runs before the strategy-specific setup, as in the other context strategies.
        base.ExecuteContext(srcData, destData, strategy, callback);
        // Load external properties and set references
        Initialize(false);
        // Values and references must be set before StartTransfer reads skewer and heldPipette.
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
        targetProductPart   = null;
        heldPipette         = null;
        skewer              = null;

        // Set public properties
        Context_FillDumpTime        = GetFloatPropertyValue(strategy,  "Context_FillDumpTime");
        // Each value is looked up by this exact key in the strategy's property data.
        Context_MovePipetteOverProductTime = GetFloatPropertyValue(strategy,  "Context_MovePipetteOverProductTime");
        Context_AspirationSound     = GetStringPropertyValue(strategy, "Context_AspirationSound");
        Context_DosageSound         = GetStringPropertyValue(strategy, "Context_DosageSound");
        Context_DosageSoundDelay    = GetFloatPropertyValue(strategy,  "Context_DosageSoundDelay");
        Context_AspirationSoundDelay= GetFloatPropertyValue(strategy,  "Context_AspirationSoundDelay");

        // Set private references
        skewer              = destData.GetComponent<Skewer>();
        heldPipette         = srcData.GetComponent<Pipette>();
    }

    private void StartTransfer(ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        // A null or empty attachment list completes the strategy immediately, with no pouring.
        if (skewer.AttachedProducts == null || !skewer.AttachedProducts.Any())
        {
            CompleteStrategy(strategy, callback);
            return;
        }
        // Sphere transport is switched off here, while the dump path of the context strategy
        // switches it on.
        heldPipette.LeakController.Transporter.ShouldSpheresTransportProduct = false;
        // The pipette becomes the controller's current movable until OnDisable clears it.
        ContextStrategyController.Me.CurrentMovable = heldPipette.GetComponent<IMovable>();

        List<ProductPart> products = skewer.AttachedProducts;
        targetProductPart   = products[0];

        // Both coroutines start in the same frame. The pour loop polls input while the first glide
        // is still running.
        StartCoroutine(HandlePouringSkewer(heldPipette, strategy, callback));
        StartCoroutine(MovePipetteOverProduct(skewer.AttachedProducts[0]));
    }

    /// <summary>
    /// OnDisable the current instance
    /// </summary>
    private void OnDisable()
    {
        tweener.Kill();
        ContextStrategyController.Me.CurrentMovable = null;
    }

    /// <summary>
    /// Completes the current strategy
    /// </summary>
    /// <param name="strategy"></param>
    /// <param name="callback"></param>
    private void CompleteStrategy(ContextStrategies strategy, Action callback)
    {
        strategy.Complete();
        ContextStrategyController.Me.CloseCurrentContext(callback);
    }

    #region Old skewer methods
    /// <summary>
    /// Selects a product, pours one dose, waits, and repeats while fluid remains; the last repeat
    /// completes the strategy once.
    /// </summary>
    private IEnumerator HandlePouringSkewer(Pipette pipette, ContextStrategies strategy, Action callback)
    {
        // Returns only after a left click, so no dose is spilled before the player confirms.
        yield return StartCoroutine(SelectDesiredProduct());
        Dump(pipette, targetProductPart);
        yield return new WaitForSeconds(Context_FillDumpTime);
        // A fresh coroutine is started rather than looping, and this instance ends. The instance
        // that finds the pipette empty is the one that completes the strategy.
        if (pipette.IsAnyFluid)
        {
            StartCoroutine(HandlePouringSkewer(heldPipette, strategy, callback)); // do recursion
        }
        else
        {
            CompleteStrategy(strategy, callback);
        }
    }

    private IEnumerator SelectDesiredProduct()
    {
        // The index restarts at 0 on each call while targetProductPart keeps its last value, so
        // the first move input steps from index 0.
        int currentProductIndex = 0;
        List<ProductPart> attachedProducts = skewer.AttachedProducts;

        while (true)
        {
            // With several products, horizontal input cycles the target; with a single product the
            // target is fixed to index 0 every frame.
            if (attachedProducts.Count > 1)
            {
                float moveAxis = Game.Input.MoveHorizontal.GetAxisRaw(true, "DLC_Pizza_change_oven_spot");
                if (moveAxis != 0)
                {
                    currentProductIndex = GetDesiredProductIndex(moveAxis > 0, currentProductIndex, attachedProducts.Count);
                    targetProductPart = attachedProducts[currentProductIndex];
                    // Yielding on the glide pauses input polling until the pipette is within 0.01
                    // units of the product.
                    yield return StartCoroutine(MovePipetteOverProduct(targetProductPart));
                }
            }
            else
            {
                currentProductIndex = 0;
                targetProductPart = attachedProducts[currentProductIndex];
            }

            // Offers the capacity after the current one, wrapping around. Example: capacities [1,
            // 5, 10] with a volume of 10 give IndexOf 2, then 3, which equals Count and wraps to
            // 0, offering 1 ml. A volume missing from the list gives IndexOf -1, so index 0 is
            // offered.
            int nextPipetteCapacityIndex = heldPipette.AvailableCapacities.ToList().IndexOf(heldPipette.SingleUseVolume) + 1;
            if (nextPipetteCapacityIndex == heldPipette.AvailableCapacities.Count)
                nextPipetteCapacityIndex = 0;

            int pipetteCapacity = heldPipette.AvailableCapacities[nextPipetteCapacityIndex];
            string pipetteCapacityInputText = Localization.Get("DLC_Shelter_change_pipette_capacity_to");
            // The [x] placeholder in the localized prompt becomes text such as "5 ml".
            pipetteCapacityInputText = pipetteCapacityInputText.Replace("[x]", string.Format("{0} ml", pipetteCapacity));

            // The special action applies the offered capacity; the prompt text is passed along
            // with the input query.
            if (Game.Input.SpecialAction.GetButtonDown(true, pipetteCapacityInputText))
            {
                heldPipette.ChangeSingleUseVolume(pipetteCapacity);
            }

            // A left click ends selection; HandlePouringSkewer then dumps into targetProductPart.
            if (Game.Input.LeftClick.GetButtonDown(true, "DLC_Shelter_pipette_pour"))
            {
                yield break;
            }
            
            // Polls once per frame.
            yield return null;
        }
    }

    /// <summary>
    /// Wraps in both directions. With 3 products, next from index 2 gives 3, which becomes 0;
    /// previous from index 0 gives -1, which becomes 2.
    /// </summary>
    private int GetDesiredProductIndex(bool next, int currentProductIndex, int productsCount)
    {
        int newProductIndex = next ? currentProductIndex + 1 : currentProductIndex - 1;
        if (newProductIndex >= productsCount) newProductIndex = 0;
        if (newProductIndex < 0) newProductIndex = productsCount - 1;
        return newProductIndex;
    }

    private IEnumerator MovePipetteOverProduct(ProductPart targetProductPart)
    {
        // Targets the centre of the product's renderer bounds but keeps the pipette's current
        // height, so the move is horizontal only.
        Vector3 desiredPos = targetProductPart.myRenderer.bounds.center;
        desiredPos.y = heldPipette.transform.position.y;
        tweener = heldPipette.transform.DOMove(desiredPos, Context_MovePipetteOverProductTime);
        // The coroutine ends by distance to the target rather than by completion of the tween.
        while (Vector3.Distance(heldPipette.transform.position, desiredPos) > 0.01f)
        {
            yield return null;
        }
    }

    private void Dump(Pipette pipette, ProductPart productPart = null)
    {
        MasterAudio.PlaySound3DAtVector3(Context_DosageSound, heldPipette.transform.position, 1f, null, Context_DosageSoundDelay, null, null);
        // The keys of the spilled result are reported to the product part only when one is passed.
        var dumpedProducts = pipette.SpillLiquid().Keys.ToList();
        if (productPart != null)
        {
            productPart.ReportLooseProductAdded(dumpedProducts, null);
        }
    }
    #endregion
}
