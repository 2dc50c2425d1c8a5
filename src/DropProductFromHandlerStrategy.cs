/*
 * With a Fork tool, releases the held product, opens the jaws, waits one second, re-enables
 * handler collision and returns the controller to the default strategy. Any other tool returns to
 * the default strategy at once. The strategy can only be tried while the handler holds a product
 * part.
 */
using System;
using System.Collections;
using UnityEngine;
using LanleTix;

public class DropProductFromHandlerStrategy : BaseContextStrategy
{
    private Tool _tool;
    private ToolProductHandler _productHandler;
    private bool _releaseStarted;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        _tool = srcData.GetComponent<Tool>();
        _productHandler = srcData.GetComponent<ToolProductHandler>();
        _releaseStarted = false;

        IsInitialized = true;

        callback?.Invoke();

        return this;
    }

    /// <summary>
    /// Relies on _productHandler having been set by ExecuteContext.
    /// </summary>
    public override bool CanTryExecuteContext()
    {
        if (_productHandler.CurrentProductPart == null)
            return false;
        return true;
    }

    protected override void Update()
    {
        if(!CanExecuteContext())
            return;
        // Update runs every frame while the strategy is active, so the release and its coroutine
        // are started only once per execution.
        if (_tool is Fork)
        {
            if (_releaseStarted)
                return;
            _releaseStarted = true;
            ((Fork) _tool).ReleaseProduct();
            ((Fork) _tool).OpenJawsWithoutRotation();
            StartCoroutine(EnableHandlerCollision());
        }
        else
        {
            ContextStrategyController.Me.ReturnToDefaultStrategy();
        }
    }

    IEnumerator EnableHandlerCollision()
    {
        // WaitForSeconds counts scaled time.
        yield return new WaitForSeconds(1f);
        _productHandler.CanCollisionEnter = true;
        ContextStrategyController.Me.ReturnToDefaultStrategy();
    }

    protected override void OnComplete()
    {
        base.OnComplete();

        // If completion happens while no product is held, collision is re-enabled here too.
        if (_productHandler.CurrentProductPart == null)
            _productHandler.CanCollisionEnter = true;
    }
}
