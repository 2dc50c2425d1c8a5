/*
 * Keeps every cut part of the source knife kinematic each frame while the context can execute. It
 * initializes and invokes the callback right away.
 */
using System;
using UnityEngine;

public class SetProductsKinematicStrategy : BaseContextStrategy
{
    KnifeBetter knife;

    public override BaseContextStrategy ExecuteContext(
        ContextObjectData srcData, 
        ContextObjectData destData, 
        ContextStrategies strategy, 
        Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        knife = SrcData.GetComponent<KnifeBetter>();

        IsInitialized = true;
        callback?.Invoke();

        return this;
    }

    /// <summary>
    /// Reapplied every frame, so parts added to cuttedParts later are covered too.
    /// </summary>
    protected override void Update()
    {
        if (!CanExecuteContext())
        {
            return;
        }

        if (knife != null)
        {
            knife.cuttedParts.ForEach(p => p.SetRigidbodiesKinematic(true));
        }
    }
}
