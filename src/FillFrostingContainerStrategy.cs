/*
 * A context strategy that fills a frosting container from a cake covering dispenser.
 * ExecuteContext reads the fill interval and the fills per interval from the strategy. It then
 * starts a coroutine that, while the container accepts the dispenser's current covering, adds up
 * to that many units, charges the covering's product price times the units added, and waits one
 * interval. When the container can take no more, or either component is missing, the strategy
 * closes the current context through ContextStrategyController. OnComplete turns the dispenser
 * particles off.
 */
using System.Collections;
using Baking;
using Baking.Checkout;
using UnityEngine;
using WI;

internal class FillFrostingContainerStrategy : BaseContextStrategy
{
    CakeCoveringDispenser cakeCoveringDispenser;
    Coroutine fillingCoroutine; 

    public float Context_FillIntervalTime { get; set; }
    public float Context_NumberOfFillsPerInterval { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_FillIntervalTime = GetFloatPropertyValue(strategy, nameof(Context_FillIntervalTime));
        Context_NumberOfFillsPerInterval = GetFloatPropertyValue(strategy, nameof(Context_NumberOfFillsPerInterval));

        FrostingContainer frostingContainer = srcData.GetComponent<FrostingContainer>();
        cakeCoveringDispenser = destData.GetComponent<CakeCoveringDispenser>();

        if (frostingContainer == null || cakeCoveringDispenser == null)
        {
            // With a missing component, the strategy initializes, then closes the context at the
            // end of the frame from a coroutine run by Game.Coroutines.
            Initialize(true);
            Game.Coroutines.StartCoroutine(StopStrategyInNextFrame());
            return this;
        }

        fillingCoroutine = StartCoroutine(FillingCorutine(cakeCoveringDispenser, frostingContainer));
        Initialize(false);

        return this;
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        cakeCoveringDispenser.EnableParticles(false);
    }

    private void EndStrategy()
    {
        if (fillingCoroutine != null)
        {
            // Stops the filling loop so no more units are added or charged once the context
            // closes.
            StopCoroutine(fillingCoroutine);
        }

        ContextStrategyController.Me.CloseCurrentContext(null);
    }

    private IEnumerator StopStrategyInNextFrame()
    {
        yield return new WaitForEndOfFrame();
        EndStrategy();
    }

    private IEnumerator FillingCorutine(CakeCoveringDispenser dispenser, FrostingContainer container)
    {
        dispenser.EnableParticles(true);
        while (container.CanAddCovering(dispenser.CurrentCoveringDefinition))
        {
            // The float setting is truncated to an int, so 2.7 becomes 2. The return value is the
            // quantity actually added.
            int quantityToFill = container.TryAddCakeCoveringToContainer(dispenser.CurrentCoveringDefinition, (int)Context_NumberOfFillsPerInterval, true);
            // The charge uses the quantity actually added. For example, a price of 5 with 2 units
            // added deducts 10 cash.
            PlayerStats.Me.ChangeCash(-Game.Configurations.Common.Prices.GetPrice(dispenser.CurrentCoveringDefinition.OriginalDefinition.ID, AssetBundleType.PRODUCTS) * quantityToFill, AssetBundleType.PRODUCTS.AssetBundleTypeToCashType());

            yield return new WaitForSeconds(Context_FillIntervalTime);
        }

        EndStrategy();
    }
}
