/*
 * Throws the source movable and closes the context on the first Update that passes
 * CanExecuteContext, with no input check.
 */
using System;

public class ClickDropStrategy : BaseContextStrategy
{
    private IMovable _movableObject;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy = null, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        _movableObject = srcData.GetComponent<IMovable>();

        callback?.Invoke();
        IsInitialized = true;

        return this;
    }

    protected override void Update()
    {
        if (!CanExecuteContext()) return;

        // The throw and the close happen in the same frame.
        ActionsManager.Me.Throw(_movableObject, false, 1f, false);
        ContextStrategyController.Me.CloseCurrentContext();
    }
}
